// Stand-in for XNA Game Studio 3.1: game (GameWindow). There is no window: standard input stands
// for it (see Game.Run), and the handle is a token the stand-in device accepts.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        Rectangle mClientBounds;
        string mTitle = string.Empty;

        internal GameWindow() { }

        public IntPtr Handle { get { return new IntPtr(1); } }

        public Rectangle ClientBounds { get { return mClientBounds; } }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        internal void SetClientSize(int width, int height)
        {
            mClientBounds = new Rectangle(0, 0, width, height);
        }
    }
}
