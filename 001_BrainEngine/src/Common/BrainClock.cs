using System;
using System.Diagnostics;

namespace BrainEngine.Common
{
    /// <summary>
    /// Real time since the clock was made. CurrentTime holds still between calls to Step, so one
    /// frame reads one time.
    /// </summary>
    public class BrainClock
    {
        Stopwatch m_Stopwatch;
        TimeSpan m_CurrentTime;

        public TimeSpan CurrentTime
        {
            get { return m_CurrentTime; }
        }

        public BrainClock()
        {
            m_Stopwatch = Stopwatch.StartNew();
        }

        public void Step()
        {
            m_CurrentTime = m_Stopwatch.Elapsed;
        }
    }
}
