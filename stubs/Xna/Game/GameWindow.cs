// Stand-in for XNA Game Studio 3.1: game (GameWindow). There is no window: standard input stands
// for it (see Game.Run), and the handle is a token the stand-in device accepts.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        internal GameWindow() { }

        public IntPtr Handle { get { return new IntPtr(1); } }
    }
}
