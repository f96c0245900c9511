/*
 * Holds one frame's timing: total and elapsed real time, total and elapsed game time, and a
 * running-slowly flag. All of these are mutable through properties. BrainGame's update thread
 * reuses a single instance and overwrites its four TimeSpans on every loop pass.
 */
using System;

namespace BrainEngine
{
    public class BrainTime
    {
        TimeSpan elapsedGameTime;
        TimeSpan elapsedRealTime;
        bool isRunningSlowly;
        TimeSpan totalGameTime;
        TimeSpan totalRealTime;

        /// <summary>
        /// Leaves every TimeSpan at zero and IsRunningSlowly false.
        /// </summary>
        public BrainTime() { }

        /// <summary>
        /// Passes isRunningSlowly as false to the full constructor.
        /// </summary>
        public BrainTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime,
                TimeSpan totalGameTime, TimeSpan elapsedGameTime)
            : this(totalRealTime, elapsedRealTime, totalGameTime, elapsedGameTime, false) { }

        public BrainTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime,
            TimeSpan totalGameTime, TimeSpan elapsedGameTime, bool isRunningSlowly)
        {
            this.totalRealTime = totalRealTime;
            this.elapsedRealTime = elapsedRealTime;
            this.totalGameTime = totalGameTime;
            this.elapsedGameTime = elapsedGameTime;
            this.isRunningSlowly = isRunningSlowly;
        }

        public TimeSpan ElapsedGameTime
        {
            get { return elapsedGameTime; }
            set { elapsedGameTime = value; }
        }

        public TimeSpan ElapsedRealTime
        {
            get { return elapsedRealTime; }
            set { elapsedRealTime = value; }
        }

        public bool IsRunningSlowly
        {
            get { return isRunningSlowly; }
            set { isRunningSlowly = value; }
        }

        public TimeSpan TotalGameTime
        {
            get { return totalGameTime; }
            set { totalGameTime = value; }
        }

        public TimeSpan TotalRealTime
        {
            get { return totalRealTime; }
            set { totalRealTime = value; }
        }
    }
}
