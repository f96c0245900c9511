using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DebugXboxGame
{
    /// <summary>
    /// Crash screen: draws the exception's type, message and stack trace with its own font until
    /// Back is pressed or the window closes.
    /// </summary>
    public class ExceptionGame : Game
    {
        Exception m_Exception;
        GraphicsDeviceManager m_DeviceManager;
        SpriteBatch m_SpriteBatch;
        SpriteFont m_Font;

        public ExceptionGame(Exception exception, GamerServicesComponent gamerServicesComponent)
        {
            m_Exception = exception;
            m_DeviceManager = new GraphicsDeviceManager(this);
            // Rooted at the application's directory, so the font loads whatever the working
            // directory is.
            Content.RootDirectory = Path.Combine(AppContext.BaseDirectory, "Content");
            // A null component is skipped, so the crash screen also runs without gamer services.
            if (gamerServicesComponent != null)
            {
                Components.Add(gamerServicesComponent);
            }
        }

        protected override void LoadContent()
        {
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
            m_Font = Content.Load<SpriteFont>("ExceptionFont");
        }

        protected override void Update(GameTime gameTime)
        {
            // Only player one's Back button ends the crash screen.
            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
            {
                Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            m_SpriteBatch.Begin();
            Vector2 position = new Vector2(50, 50);
            // StackTrace is null for an exception never thrown; the empty string stands in so
            // DrawString gets a string.
            foreach (string text in new string[] { m_Exception.GetType().FullName, m_Exception.Message, m_Exception.StackTrace ?? "" })
            {
                m_SpriteBatch.DrawString(m_Font, text, position, Color.White);
                // Each string moves the next down by its full measured height, so multi-line text
                // does not overlap.
                position.Y += m_Font.MeasureString(text).Y;
            }
            m_SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
