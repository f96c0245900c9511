using System;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using BrainEngine;
using BrainEngine.BrainAnimation;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainInput;
using BrainEngine.Interface;
using GameEngine;

namespace Masters
{
    /// <summary>
    /// The game: starts the engine's parts, shows the start map and runs it until Back is pressed on
    /// any controller. In Multithreaded mode the update runs on BrainGame's update thread, one update
    /// a frame: Update on the main thread lets it go once the last frame is drawn and this frame's
    /// input is in, and BeginDraw waits for it to finish.
    /// </summary>
    public class MastersApplication : BrainGame
    {
        public static MastersApplication Singleton;

        GamerServicesComponent m_GameServicesComponent;
        public GamerServicesComponent GameServicesComponent { get { return m_GameServicesComponent; } }

        BrainEngine.BrainGraphics.Camera m_Camera;
        BrainScene m_Scene;
        public BrainScene Scene { get { return m_Scene; } }

        /// <summary>
        /// xbox360 is the launcher's platform choice: true selects the Xbox 360 engine settings and
        /// the multithreaded loop, false the Windows settings and the single-threaded one.
        /// </summary>
        public MastersApplication(bool xbox360)
            : base(xbox360 ? ApplicationThreadArchitecture.Multithreaded : ApplicationThreadArchitecture.SingleThreaded)
        {
            BrainRoot.EngineSettings = new EngineSettings(xbox360 ? EngineSettingsPlatform.Xbox360 : EngineSettingsPlatform.Windows);
            m_DeviceManager = new GraphicsDeviceManager(this);
            m_DeviceManager.PreferredBackBufferWidth = BrainRoot.EngineSettings.ResolutionWidth;
            m_DeviceManager.PreferredBackBufferHeight = BrainRoot.EngineSettings.ResolutionHeight;
            m_GameServicesComponent = new GamerServicesComponent(this);
            Components.Add(m_GameServicesComponent);
            BrainRoot.Initialize(AppContext.BaseDirectory);
        }

        protected override void LoadContent()
        {
            GraphicDevice.Initialize(Services, Window.Handle, GraphicsDevice, m_DeviceManager);
            GraphicDevice.Renderer.CreateThreadSafeStringBuilders();
            InterfaceDevice.Initialize(GraphicsDevice, this);
            Skins.Initialize();
            EngineSettings.DetermineAndSetScreenMode();
            BrainInputDevice.Singleton = new BrainInputDevice(Window.Handle);
            m_Camera = new BrainEngine.BrainGraphics.Camera();

            m_Scene = GraphicDevice.ContentPipeline.Load<BrainScene>("Content\\Maps\\start");
            m_Scene.CalculateSceneParams();
            m_Scene.Show();
            // Skinned models loop their first clip; the others have no animator and ignore it.
            foreach (BrainSceneGroup group in m_Scene.Groups)
            {
                foreach (BrainSceneObject sceneObject in group.GetAllSceneObjects())
                {
                    if (sceneObject is BrainSceneObjectModel)
                    {
                        ((BrainSceneObjectModel)sceneObject).PlayAnimationLoop((SkinAnimationID)0);
                    }
                }
            }

            if (ThreadArchitecture == ApplicationThreadArchitecture.Multithreaded)
            {
                mWaitForRenderToFinishLock.Reset();
                mWaitForUpdateToFinishLock.Reset();
                mUpdateThread.IsBackground = true;
                mUpdateThread.Start();
            }
        }

        /// <summary>
        /// An exception here is kept in ThreadException and thrown again on the main thread by Update.
        /// </summary>
        protected override void UpdateGameThread(BrainTime time, GameTime gametime)
        {
            if (mWaitForRenderToFinishLock != null)
            {
                mWaitForRenderToFinishLock.WaitOne();
                if (mKeepUpdateThreadAlive == false)
                {
                    return;
                }
            }
            try
            {
                BrainInputDevice.Singleton.BeginUpdate();
                if (BrainInputDevice.Singleton.IsAnyControllerButtonPressed(Buttons.Back))
                {
                    Exit();
                }

                m_Camera.BuildCamera();
                GraphicDevice.Renderer.CameraFrustum = m_Camera.Frustum;
                GraphicDevice.Renderer.CameraPosition = m_Camera.Position;
                GraphicDevice.Renderer.CameraTarget = m_Camera.TargetPoint;
                GraphicDevice.Renderer.CameraNearClip = m_Camera.NearClipPlane;
                GraphicDevice.Renderer.CameraFarClip = m_Camera.FarClipPlane;
                GraphicDevice.Update(m_Camera.ViewMatrix, m_Camera.ProjectionMatrix, time);

                m_Scene.Update(time);
                InterfaceDevice.Update(time);

                GraphicDevice.Renderer.PrepareDataForNextFrame();
                mDrawingEnabled = true;
                BrainInputDevice.Singleton.EndUpdate();
            }
            catch (Exception e)
            {
                ThreadException = e;
                mKeepUpdateThreadAlive = false;
            }
            base.UpdateGameThread(time, gametime);
        }

        protected override void Update(GameTime gameTime)
        {
            if (ThreadArchitecture == ApplicationThreadArchitecture.SingleThreaded)
            {
                mGameTime.TotalRealTime = gameTime.TotalRealTime;
                mGameTime.ElapsedRealTime = gameTime.ElapsedRealTime;
                mGameTime.TotalGameTime = gameTime.TotalGameTime;
                mGameTime.ElapsedGameTime = gameTime.ElapsedGameTime;
                UpdateGameThread(mGameTime, gameTime);
            }
            else if (mWaitForRenderToFinishLock != null)
            {
                mWaitForRenderToFinishLock.Set();
            }
            if (ThreadException != null)
            {
                ExceptionDispatchInfo.Capture(ThreadException).Throw();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicDevice.Renderer.DrawFrame();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Stops the update thread as BrainGame.OnExiting does, waiting at most about 550 ms; the
        /// thread is released first in case it waits for a frame that will not come.
        /// </summary>
        public void CancelThreads()
        {
            mKeepUpdateThreadAlive = false;
            if (mWaitForRenderToFinishLock == null || !mUpdateThread.IsAlive)
            {
                return;
            }
            mWaitForRenderToFinishLock.Set();
            for (int count = 0; count < 11 && mUpdateThreadExited != true; count++)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            CancelThreads();
            base.OnExiting(sender, args);
        }
    }
}
