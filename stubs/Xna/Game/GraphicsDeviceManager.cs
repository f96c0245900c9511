// Stand-in for XNA Game Studio 3.1: game (IGraphicsDeviceManager, GraphicsDeviceManager).
// Creates the stand-in GraphicsDevice for the game's window from the preferred settings.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGraphicsDeviceManager
    {
        bool BeginDraw();
        void CreateDevice();
        void EndDraw();
    }

    public class GraphicsDeviceManager : IGraphicsDeviceService, IGraphicsDeviceManager, IDisposable
    {
        public static readonly int DefaultBackBufferWidth = 800;
        public static readonly int DefaultBackBufferHeight = 600;

        Game mGame;
        GraphicsDevice mGraphicsDevice;
        int mPreferredBackBufferWidth = DefaultBackBufferWidth;
        int mPreferredBackBufferHeight = DefaultBackBufferHeight;
        bool mPreferMultiSampling;
        bool mIsFullScreen;

        public event EventHandler DeviceCreated;
        public event EventHandler DeviceDisposing;
        public event EventHandler DeviceReset;
        public event EventHandler DeviceResetting;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
                throw new ArgumentNullException("game");
            mGame = game;
            game.Services.AddService(typeof(IGraphicsDeviceManager), this);
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get { return mGraphicsDevice; } }

        public int PreferredBackBufferWidth
        {
            get { return mPreferredBackBufferWidth; }
            set { mPreferredBackBufferWidth = value; }
        }

        public int PreferredBackBufferHeight
        {
            get { return mPreferredBackBufferHeight; }
            set { mPreferredBackBufferHeight = value; }
        }

        public bool PreferMultiSampling
        {
            get { return mPreferMultiSampling; }
            set { mPreferMultiSampling = value; }
        }

        public bool IsFullScreen
        {
            get { return mIsFullScreen; }
            set { mIsFullScreen = value; }
        }

        PresentationParameters CreatePresentationParameters()
        {
            PresentationParameters presentationParameters = new PresentationParameters();
            presentationParameters.BackBufferWidth = mPreferredBackBufferWidth;
            presentationParameters.BackBufferHeight = mPreferredBackBufferHeight;
            presentationParameters.BackBufferFormat = SurfaceFormat.Color;
            presentationParameters.BackBufferCount = 1;
            presentationParameters.IsFullScreen = mIsFullScreen;
            // As on the Xbox 360, multisampling when preferred is the best the adapter has: four samples.
            presentationParameters.MultiSampleType = mPreferMultiSampling ? MultiSampleType.FourSamples : MultiSampleType.None;
            presentationParameters.EnableAutoDepthStencil = true;
            presentationParameters.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
            presentationParameters.PresentationInterval = PresentInterval.Default;
            presentationParameters.SwapEffect = SwapEffect.Discard;
            return presentationParameters;
        }

        public void CreateDevice()
        {
            // This always creates a hardware device on the default adapter from the preferred
            // settings. XNA's manager searches for and ranks supported device settings first.
            mGraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, DeviceType.Hardware, mGame.Window.Handle, CreatePresentationParameters());
            if (DeviceCreated != null)
                DeviceCreated(this, EventArgs.Empty);
        }

        public void ApplyChanges()
        {
            if (mGraphicsDevice == null)
            {
                CreateDevice();
                return;
            }
            if (DeviceResetting != null)
                DeviceResetting(this, EventArgs.Empty);
            mGraphicsDevice.Reset(CreatePresentationParameters());
            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }

        public bool BeginDraw()
        {
            // The only check is that a device exists. XNA also returns false while the device is
            // lost or cannot be drawn to.
            return mGraphicsDevice != null;
        }

        public void EndDraw()
        {
            mGraphicsDevice.Present();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && mGraphicsDevice != null)
            {
                if (DeviceDisposing != null)
                    DeviceDisposing(this, EventArgs.Empty);
                mGraphicsDevice.Dispose();
                mGraphicsDevice = null;
            }
        }
    }
}
