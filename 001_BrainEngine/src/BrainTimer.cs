/*
 * Wraps the Windows high-resolution performance counter through Kernel32 P/Invoke. The constructor
 * reads the counter frequency and throws Win32Exception if it is unavailable. Start records a
 * reference count. Tick turns the counts since Start into seconds and milliseconds and caches
 * them, so TimeNow and TimeNowMilliseconds only change when Tick is called. GetAbsoluteTick and
 * GetTicks read the raw counter and ignore Start.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BrainEngine
{
    public class BrainTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// startTime is zero until Start is called, so a Tick before Start measures from the
        /// counter's origin.
        /// </summary>
        long startTime;
        long stopTime;
        long freq;
        public long StartTime { get { return startTime; } }
        double mTimeNow = 0;
        double mTimeNowMilliseconds = 0;

        public BrainTimer()
        {
            startTime = 0;
            stopTime = 0;
            freq = 0;
            if (QueryPerformanceFrequency(out freq) == false)
            {
                throw new Win32Exception();
            }
        }

        public long Start()
        {
            QueryPerformanceCounter(out startTime);
            return startTime;
        }

        public long Stop()
        {
            QueryPerformanceCounter(out stopTime);
            return stopTime;
        }

        public double TimeNow
        {
            get { return mTimeNow; }
        }

        public void Tick()
        {
            long stoptime;
            QueryPerformanceCounter(out stoptime);
            // Counts divided by counts per second give seconds. For example, 25,000,000 counts at
            // a frequency of 10,000,000 give 2.5 s, which is 2500 ms.
            mTimeNow = ((double)(stoptime - startTime)) / ((double)freq);
            mTimeNowMilliseconds = this.mTimeNow * 1000.0;
        }

        public double GetAbsoluteTick()
        {
            long stoptime;
            QueryPerformanceCounter(out stoptime);
            // Gives milliseconds since the counter's origin, not since Start.
            double dTime = ((double)stoptime) / ((double)freq);
            return (dTime * 1000.0);
        }

        public long GetTicks()
        {
            long stoptime;
            QueryPerformanceCounter(out stoptime);
            return stoptime;
        }

        public double TimeNowMilliseconds
        {
            get { return mTimeNowMilliseconds; }
        }

        public long Frequency
        {
            get
            {
                // The frequency is queried again on each read and overwrites the value cached by
                // the constructor.
                QueryPerformanceFrequency(out freq);
                return freq;
            }
        }
    }
}
