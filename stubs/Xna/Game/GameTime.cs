// Stand-in for XNA Game Studio 3.1: game (GameTime, with 3.1's real and game times).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Has no IsRunningSlowly, unlike XNA 3.1's GameTime.
    /// </summary>
    public class GameTime
    {
        TimeSpan mTotalRealTime, mElapsedRealTime, mTotalGameTime, mElapsedGameTime;

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            mTotalRealTime = totalRealTime;
            mElapsedRealTime = elapsedRealTime;
            mTotalGameTime = totalGameTime;
            mElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get { return mTotalRealTime; } }
        public TimeSpan ElapsedRealTime { get { return mElapsedRealTime; } }
        public TimeSpan TotalGameTime { get { return mTotalGameTime; } }
        public TimeSpan ElapsedGameTime { get { return mElapsedGameTime; } }
    }
}
