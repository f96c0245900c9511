// Stand-in for XNA Game Studio 3.1: game (Game).
// Standard input is the window: after the first frame, each frame Run reads one line, the input of
// player one for that frame (names of Buttons and Keys held, separated by blanks or commas, e.g. "A Back" or "Enter"),
// and when standard input ends the window closes and Run returns.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        // Stand-in only: where Run reads its frames of input, one line per frame; null reads standard
        // input. Tests set a StringReader here (and GamePad/Keyboard/Mouse.SetState) to drive a game.
        public static TextReader FrameInput;

        GameServiceContainer mServices = new GameServiceContainer();
        GameComponentCollection mComponents = new GameComponentCollection();
        ContentManager mContent;
        GameWindow mWindow = new GameWindow();
        bool mIsFixedTimeStep = true;
        TimeSpan mTargetElapsedTime = TimeSpan.FromTicks(166667);
        TimeSpan mInactiveSleepTime = TimeSpan.FromMilliseconds(20);
        volatile bool mExitRequested;
        bool mInitialized;
        bool mContentLoaded;
        Stopwatch mClock;
        TimeSpan mLastRealTime;
        TimeSpan mTotalGameTime;

        public event EventHandler Exiting;

        public Game()
        {
            mContent = new ContentManager(mServices);
            mComponents.mComponentAdded = delegate(IGameComponent component) { if (mInitialized) component.Initialize(); };
        }

        public GameComponentCollection Components { get { return mComponents; } }
        public GameServiceContainer Services { get { return mServices; } }
        public GameWindow Window { get { return mWindow; } }

        public ContentManager Content
        {
            get { return mContent; }
            set { mContent = value; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = mServices.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        IGraphicsDeviceManager GraphicsDeviceManager
        {
            get { return mServices.GetService(typeof(IGraphicsDeviceManager)) as IGraphicsDeviceManager; }
        }

        public bool IsFixedTimeStep
        {
            get { return mIsFixedTimeStep; }
            set { mIsFixedTimeStep = value; }
        }

        public TimeSpan InactiveSleepTime
        {
            get { return mInactiveSleepTime; }
            // The value is only stored here, because this stub has no inactive state. XNA's Game
            // sleeps this long each frame while its window is inactive.
            set { mInactiveSleepTime = value; }
        }

        public void Run()
        {
            if (GraphicsDeviceManager != null)
                GraphicsDeviceManager.CreateDevice();
            Initialize();
            TextReader input = FrameInput ?? Console.In;
            // The window shows its first frame as it opens; each line of input is one more frame.
            Tick();
            string line;
            while (!mExitRequested && (line = input.ReadLine()) != null)
            {
                ApplyFrameInput(line);
                Tick();
            }
            OnExiting(this, EventArgs.Empty);
        }

        // One frame: Update, then BeginDraw / Draw / EndDraw. Game time follows real time unless
        // IsFixedTimeStep, where it advances by the target elapsed time (60 frames a second) each frame.
        public void Tick()
        {
            if (mClock == null)
                mClock = Stopwatch.StartNew();
            TimeSpan realTime = mClock.Elapsed;
            TimeSpan elapsedRealTime = realTime - mLastRealTime;
            // XNA, in fixed-step mode, waits until the target time has passed and may run several
            // Updates to catch up. This stub never sleeps and runs exactly one Update per Tick,
            // whatever real time has passed.
            TimeSpan elapsedGameTime = mIsFixedTimeStep ? mTargetElapsedTime : elapsedRealTime;
            mLastRealTime = realTime;
            mTotalGameTime += elapsedGameTime;
            GameTime gameTime = new GameTime(realTime, elapsedRealTime, mTotalGameTime, elapsedGameTime);
            Update(gameTime);
            if (BeginDraw())
            {
                Draw(gameTime);
                EndDraw();
            }
        }

        static void ApplyFrameInput(string line)
        {
            Buttons buttons = 0;
            List<Keys> keys = new List<Keys>();
            foreach (string name in line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Buttons button;
                Keys key;
                if (!char.IsLetter(name[0]))
                    continue;
                if (Enum.TryParse(name, true, out button))
                    buttons |= button;
                if (Enum.TryParse(name, true, out key))
                    keys.Add(key);
            }
            GamePad.SetState(PlayerIndex.One, GamePad.FromButtons(buttons));
            Keyboard.SetState(new KeyboardState(keys.ToArray()));
        }

        public void Exit()
        {
            mExitRequested = true;
        }

        protected virtual void Initialize()
        {
            for (int i = 0; i < mComponents.Count; i++)
                mComponents[i].Initialize();
            mInitialized = true;
            if (GraphicsDevice != null)
            {
                LoadContent();
                mContentLoaded = true;
            }
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Components update in the order they were added, whereas XNA's Game orders updateable
            // components by UpdateOrder.
            for (int i = 0; i < mComponents.Count; i++)
            {
                IUpdateable updateable = mComponents[i] as IUpdateable;
                if (updateable != null && updateable.Enabled)
                    updateable.Update(gameTime);
            }
        }

        protected virtual bool BeginDraw()
        {
            return GraphicsDeviceManager == null || GraphicsDeviceManager.BeginDraw();
        }

        /// <summary>
        /// The body is empty in this stub, while XNA's Game.Draw draws the visible drawable
        /// components.
        /// </summary>
        protected virtual void Draw(GameTime gameTime) { }

        protected virtual void EndDraw()
        {
            if (GraphicsDeviceManager != null)
                GraphicsDeviceManager.EndDraw();
        }

        protected virtual void OnExiting(object sender, EventArgs args)
        {
            if (Exiting != null)
                Exiting(this, args);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (mContentLoaded)
            {
                UnloadContent();
                mContentLoaded = false;
            }
            for (int i = 0; i < mComponents.Count; i++)
            {
                IDisposable disposable = mComponents[i] as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            IDisposable manager = GraphicsDeviceManager as IDisposable;
            if (manager != null)
                manager.Dispose();
            if (mContent != null)
                mContent.Dispose();
        }
    }
}
