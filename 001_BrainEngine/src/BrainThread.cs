/*
 * Runs a repeating update callback on a background thread pinned to one processor. Resume starts
 * the thread when the keep-alive flag is false. Each loop pass steps a clock, fills a BrainTime
 * with total and per-iteration seconds, and calls UpdateCallback. Clearing KeepUpdateThreadAlive
 * ends the loop after the current pass. An exception from the callback also ends the loop and is
 * stored in ThreadException, and ThreadCompleted turns true once the loop exits either way.
 */
using System;
using System.Threading;

namespace BrainEngine
{
    public class BrainThread
    {
        protected BrainEngine.Common.BrainClock mTimer;
        protected Thread mThread;
        protected int mProccessorAffinity;

        private bool mThreadCompleted = false;
        private bool mKeepUpdateThreadAlive = false;

        public BrainThreadUpdate UpdateCallback;
        public Exception ThreadException = null;

        public bool ThreadCompleted
        {
            get { return mThreadCompleted; }
        }

        public bool KeepUpdateThreadAlive
        {
            get { return mKeepUpdateThreadAlive; }
            set { mKeepUpdateThreadAlive = value; }
        }

        public BrainThread(int threadaffinity)
        {
            mProccessorAffinity = threadaffinity;
            mTimer = new BrainEngine.Common.BrainClock();
        }

        public void Resume()
        {
            // The flag doubles as the running marker, so calling Resume while the loop runs does
            // not start a second thread.
            if (!mKeepUpdateThreadAlive)
            {
                mKeepUpdateThreadAlive = true;
                mThread = new Thread(UpdateThreadCallback);
                mThread.IsBackground = true;
                mThread.Start();
            }
        }

        public void Pause()
        {
        }

        private void UpdateThreadCallback()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { mProccessorAffinity });

            mTimer.Step();
            TimeSpan elapsed_time = mTimer.CurrentTime;
            double elapsed_time_sec = elapsed_time.TotalSeconds;

            // The baseline is read after the first Step, so the first iteration's elapsed time is
            // the gap until the loop's own Step.
            elapsed_time = mTimer.CurrentTime;
            double prev_current_time_sec = elapsed_time.TotalSeconds;

            double current_time_sec = prev_current_time_sec;
            BrainTime time = new BrainTime();

            try
            {
                while (mKeepUpdateThreadAlive)
                {
                    mTimer.Step();

                    current_time_sec = mTimer.CurrentTime.TotalSeconds;

                    // Real and game time carry the same values. The single BrainTime object is
                    // overwritten each iteration, so a callback that keeps it sees later values.
                    time.TotalRealTime = TimeSpan.FromSeconds(current_time_sec);
                    time.ElapsedRealTime = TimeSpan.FromSeconds(current_time_sec - prev_current_time_sec);

                    time.TotalGameTime = TimeSpan.FromSeconds(current_time_sec);
                    time.ElapsedGameTime = TimeSpan.FromSeconds(current_time_sec - prev_current_time_sec);

                    if (UpdateCallback!=null)
                        UpdateCallback(time);
                    prev_current_time_sec = current_time_sec;
                }
            }
            catch (Exception ex)
            {
                ThreadException = ex;
            }
            mThreadCompleted = true;
        }
    }
}
