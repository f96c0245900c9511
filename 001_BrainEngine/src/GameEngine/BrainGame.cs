/*
 * XNA Game subclass that runs game updates either in the normal XNA loop or on a separate update
 * thread. In multithreaded mode, the constructor builds a clock, two auto-reset events and the
 * update thread. UpdateThreadCallback then loops: it steps the clock, fills one reused BrainTime
 * and calls UpdateGameThread, which counts update FPS and signals the event that BeginDraw waits
 * on. EndDraw applies pending resolution, multisample and fullscreen changes and rebuilds the
 * dependent render objects. OnExiting stops the update thread with a bounded wait.
 */
using System;
using BrainEngine;
using BrainEngine.BrainEngine2;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Common;
using BrainEngine.Physics;
using BrainEngine.Interface;
using BrainEngine.BrainGraphics;
using BrainGraphics = BrainEngine.BrainGraphics;


namespace GameEngine
{
    public class BrainGame : Game
    {
        protected BrainTime mGameTime = new BrainTime();
        ApplicationThreadArchitecture mThreadArchitecture;

        float mGCTimer = 0.0f;
        int mGCCounter = 0;
        bool mManualGarbageCollection = true;

        protected bool mDrawingEnabled = true;

        /// <summary>
        /// RequestDeviceWindowChange toggles fullscreen, and RequiresDeviceChange applies new
        /// settings. EndDraw handles either one and then clears both.
        /// </summary>
        protected bool m_RequestDeviceWindowChange;
        protected bool m_RequiresDeviceChange;
        /// <summary>
        /// EndDraw sets this and RemakeDeviceObjects to true after applying a device change, and
        /// never clears them itself.
        /// </summary>
        protected bool m_LastFrameChangedDevice;

        protected bool m_RemakeDeviceObjects = false;

        /// <summary>
        /// Update and draw rates each keep their own frame counter and last-sample time, in
        /// seconds.
        /// </summary>
        protected int m_UpdateFPS;
        int mUpdateFrameCounter = 0;
        protected double mLastUpdateFPSTime;
        protected int m_DrawFPS;
        int mDrawFrameCounter = 0;
        protected double mLastDrawFPSTime;

        protected BrainClock mTimer;
        protected Thread mUpdateThread;
        /// <summary>
        /// These two flags are shared across threads: OnExiting clears the first to end the update
        /// loop, and the loop sets the second as it leaves.
        /// </summary>
        protected bool mKeepUpdateThreadAlive = false;
        protected bool mUpdateThreadExited = false;

        public ApplicationThreadArchitecture ThreadArchitecture { get { return mThreadArchitecture; } }
        public bool ManualGarbageCollection { get { return mManualGarbageCollection; } }
        public bool DrawingEnabled { get { return mDrawingEnabled; } }

        public bool RequestDeviceWindowChange { get { return m_RequestDeviceWindowChange; } set { m_RequestDeviceWindowChange = value; } }
        public bool RequiresDeviceChange { get { return m_RequiresDeviceChange; } set { m_RequiresDeviceChange = value; } }
        public bool LastFrameChangedDevice { get { return m_LastFrameChangedDevice; } set { m_LastFrameChangedDevice = value; } }

        public bool RemakeDeviceObjects { get { return m_RemakeDeviceObjects; } set { m_RemakeDeviceObjects = value; } }
        public int UpdateFPS { get { return m_UpdateFPS; } }
        public int DrawFPS { get { return m_DrawFPS; } }
        public GraphicsDeviceManager DeviceManager { get { return m_DeviceManager; } }

        protected GraphicsDeviceManager m_DeviceManager;

        bool mFirstUpdate = false;

        protected bool mDeviceReseting = false;
        protected System.Threading.AutoResetEvent mWaitForRenderToFinishLock;
        protected System.Threading.AutoResetEvent mWaitForUpdateToFinishLock;

        public Exception ThreadException;

        /// <summary>
        /// With IsFixedTimeStep false, XNA calls Update and Draw as often as it can and passes a
        /// variable elapsed time. While the window is inactive, it sleeps 10 ms between frames.
        /// </summary>
        public BrainGame(ApplicationThreadArchitecture threadarchitecture)
        {
            mThreadArchitecture = threadarchitecture;
            this.InactiveSleepTime = TimeSpan.FromMilliseconds(10);

            IsFixedTimeStep = false;

            switch (ThreadArchitecture)
            {
                case ApplicationThreadArchitecture.Multithreaded:
                    {
                        // Both events start signaled, so the first BeginDraw passes without
                        // waiting for an update.
                        mWaitForRenderToFinishLock = new AutoResetEvent(true);
                        mWaitForUpdateToFinishLock = new AutoResetEvent(true);
                        mTimer = new BrainClock();
                        mUpdateThread = new Thread(UpdateThreadCallback);
                        mKeepUpdateThreadAlive = true;
                    }
                    break;
                case ApplicationThreadArchitecture.SingleThreaded:
                    {
                    }
                    break;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs on the update thread. The clock is stepped once before the loop so that old_time
        /// starts at the current time, which makes the first elapsed time close to zero.
        /// </summary>
        void UpdateThreadCallback()
        {
            mTimer.Step();

            double start = mTimer.CurrentTime.TotalSeconds;
            double old_time = mTimer.CurrentTime.TotalSeconds;

            BrainTime time = new BrainTime();

            // Pins this thread to the fixed hardware thread index in the array.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });

            while (mKeepUpdateThreadAlive == true)
            {
                mTimer.Step();
                start = mTimer.CurrentTime.TotalSeconds;
                {
                    // Game time is set equal to real time, so there is no pausing or scaling. The
                    // same BrainTime object is overwritten on every pass, and no XNA GameTime is
                    // passed along.
                    time.TotalRealTime = TimeSpan.FromSeconds(start);
                    time.ElapsedRealTime = TimeSpan.FromSeconds(start - old_time);
                    time.TotalGameTime = TimeSpan.FromSeconds(start);
                    time.ElapsedGameTime = TimeSpan.FromSeconds(start - old_time);
                    UpdateGameThread(time, null);
                }
                old_time = start;
            }
            mUpdateThreadExited = true;
        }

        /// <summary>
        /// Overrides must call this base method in multithreaded mode. The auto-reset event is
        /// consumed by each BeginDraw, so without the Set call every draw after the first would
        /// block forever.
        /// </summary>
        protected virtual void UpdateGameThread(BrainTime time, GameTime gametime)
        {
            double tot = time.TotalRealTime.TotalSeconds;
            mUpdateFrameCounter++;
            if (tot - mLastUpdateFPSTime > 1.0)
            {
                // For example, 120 updates over 1.02 s give 117.6, which the int cast truncates to
                // 117. The sample restarts only after more than a second has passed.
                m_UpdateFPS = (int)((float)mUpdateFrameCounter / (tot - mLastUpdateFPSTime));
                mUpdateFrameCounter = 0;
                mLastUpdateFPSTime = tot;
            }

            if (mWaitForUpdateToFinishLock != null)
            {
                mWaitForUpdateToFinishLock.Set();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Waits until at least one update has signaled since the last draw; several signals
        /// collapse into one. Returning false makes XNA skip Draw and EndDraw for this frame.
        /// mDrawingEnabled is cleared after each frame that passes, so later frames are skipped
        /// until something sets it back to true.
        /// </summary>
        protected override bool BeginDraw()
        {
            if (mWaitForUpdateToFinishLock != null)
            {
                mWaitForUpdateToFinishLock.WaitOne();
            }
            if (mDrawingEnabled == false)
            {
                return false;
            }
            mDrawingEnabled = false;
            return base.BeginDraw();
        }

        /// <summary>
        /// Draw FPS is measured the same way as update FPS, but from XNA's real time.
        /// </summary>
        protected override void Draw(GameTime time)
        {
            double tot = time.TotalRealTime.TotalSeconds;
            mDrawFrameCounter++;
            if (tot - mLastDrawFPSTime > 1.0)
            {
                m_DrawFPS = (int)((float)mDrawFrameCounter / (tot - mLastDrawFPSTime));
                mDrawFrameCounter = 0;
                mLastDrawFPSTime = tot;
            }

            base.Draw(time);

        }

        /// <summary>
        /// Device changes are applied after the frame has been presented. Screen-space shadows are
        /// chosen only for the two soft shadow qualities and are pushed to the shadow engine every
        /// frame.
        /// </summary>
        protected override void EndDraw()
        {
            base.EndDraw();

            bool useScreenSpaceShadows = false;
            if (BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit16Soft || BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit32Soft)
            {
                useScreenSpaceShadows = true;
            }

            if (this.RequestDeviceWindowChange == true || this.RequiresDeviceChange == true)
            {
                BrainGraphics.GraphicDevice.ResetRenderingParams();

                bool rebuild_rendertargets = false;
                bool multisample_changed = false;

                // A change in width or height means render targets sized to the back buffer have
                // to be rebuilt.
                if (this.m_DeviceManager.PreferredBackBufferWidth != BrainRoot.EngineSettings.ResolutionWidth)
                {
                    rebuild_rendertargets = true;
                }
                if (this.m_DeviceManager.PreferredBackBufferHeight != BrainRoot.EngineSettings.ResolutionHeight)
                {
                    rebuild_rendertargets = true;
                }

                if (BrainGraphics.GraphicDevice.PresentParameters.MultiSampleType != BrainRoot.EngineSettings.MultiSampleType)
                {
                    multisample_changed = true;
                }

                this.DeviceManager.PreferredBackBufferHeight = BrainRoot.EngineSettings.ResolutionHeight;
                this.DeviceManager.PreferredBackBufferWidth = BrainRoot.EngineSettings.ResolutionWidth;
                this.DeviceManager.PreferMultiSampling = BrainRoot.EngineSettings.MultiSampleType != MultiSampleType.None;

                // Switching to high dynamic range disposes the bloom component completely rather
                // than just its render targets.
                if (BrainGraphics.GraphicDevice.Renderer.LDRLighting != null && BrainRoot.EngineSettings.EngineLightingType == EngineLightingType.HighDynamicRange)
                {
                    BrainGraphics.GraphicDevice.Renderer.LDRLighting.Dispose();
                    BrainGraphics.GraphicDevice.Renderer.LDRLighting = null;
                }

                // Render targets are destroyed before ApplyChanges and made again after it, so
                // that they match the new back-buffer size.
                if (rebuild_rendertargets == true)
                {
                    if (BrainGraphics.GraphicDevice.Renderer.LDRLighting != null)
                    {
                        BrainGraphics.GraphicDevice.Renderer.LDRLighting.DestroyRTs();
                    }
                }

                if (this.RequestDeviceWindowChange == true)
                {
                    this.m_DeviceManager.IsFullScreen = !this.m_DeviceManager.IsFullScreen;
                }

                this.m_DeviceManager.ApplyChanges();
                // The fog-of-war texture is flagged after every applied device change.
                BrainGraphics.GraphicDevice.Renderer.FogOfWarTexture.Changed = true;

                if (rebuild_rendertargets == true)
                {
                    if (BrainGraphics.GraphicDevice.Renderer.LDRLighting != null)
                    {
                        BrainGraphics.GraphicDevice.Renderer.LDRLighting.MakeRTs();
                    }
                    if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine != null)
                    {
                        BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine.OnDeviceResolutionChanged();
                    }
                }

                // A multisample-only change also reaches the shadow engine here. A resolution
                // change calls OnDeviceResolutionChanged in both this block and the one above.
                if (rebuild_rendertargets == true || multisample_changed == true)
                {
                    if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine != null)
                    {
                        BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine.OnDeviceResolutionChanged();
                    }
                }

                // The bloom component and shadow engine are created only after ApplyChanges and
                // only if they are missing, so each is built against the new device settings.
                if (BrainGraphics.GraphicDevice.Renderer.LDRLighting == null && BrainRoot.EngineSettings.EngineLightingType == EngineLightingType.LowDynamicRange)
                {
                    BrainGraphics.GraphicDevice.Renderer.LDRLighting = new BrainGraphics.LDR.BloomComponent();
                }
                if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine == null && BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
                {
                    BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine = new ShadowMapEnginePSSM(useScreenSpaceShadows);
                }

                this.RemakeDeviceObjects = true;
                this.LastFrameChangedDevice = true;
                // Both requests are cleared, so a request is applied once.
                this.RequiresDeviceChange = false;
                this.RequestDeviceWindowChange = false;
            }

            if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine != null)
            {
                BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine.UseScreenSpaceShadows = (useScreenSpaceShadows);
            }
        }

        protected void HandleDynamicDeviceChanges()
        {

        }

        /// <summary>
        /// In multithreaded mode, waits 50 ms and then polls up to 10 more times at 50 ms each,
        /// about 550 ms at most. After that it continues exiting even if the update thread has not
        /// reported that it exited.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            if (ThreadArchitecture == ApplicationThreadArchitecture.Multithreaded)
            {
                mKeepUpdateThreadAlive = false;
                Thread.Sleep(50);
                int count = 0;
                while (mUpdateThreadExited != true)
                {
                    Thread.Sleep(50);
                    count++;
                    if (count == 10) break;
                }
            }

            base.OnExiting(sender, args);
        }
    }
}
