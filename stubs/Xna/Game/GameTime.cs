// Stand-in for XNA Game Studio 3.1: game (GameTime, with 3.1's real and game times).
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        TimeSpan mTotalRealTime, mElapsedRealTime, mTotalGameTime, mElapsedGameTime;
        bool mIsRunningSlowly;

        public GameTime() { }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
            : this(totalRealTime, elapsedRealTime, totalGameTime, elapsedGameTime, false) { }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime, bool isRunningSlowly)
        {
            mTotalRealTime = totalRealTime;
            mElapsedRealTime = elapsedRealTime;
            mTotalGameTime = totalGameTime;
            mElapsedGameTime = elapsedGameTime;
            mIsRunningSlowly = isRunningSlowly;
        }

        public TimeSpan TotalRealTime { get { return mTotalRealTime; } }
        public TimeSpan ElapsedRealTime { get { return mElapsedRealTime; } }
        public TimeSpan TotalGameTime { get { return mTotalGameTime; } }
        public TimeSpan ElapsedGameTime { get { return mElapsedGameTime; } }
        public bool IsRunningSlowly { get { return mIsRunningSlowly; } }
    }
}
