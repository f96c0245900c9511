// Stand-in for XNA Game Studio 3.1: input (Keyboard, KeyboardState).
// The keys held come from the frame's line of standard input (see Game.Run) or Keyboard.SetState.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        static KeyboardState mState = new KeyboardState();

        public static KeyboardState GetState()
        {
            return mState;
        }

        // Stand-in only: sets what GetState returns until the next SetState.
        public static void SetState(KeyboardState state)
        {
            mState = state;
        }
    }

    public struct KeyboardState
    {
        Keys[] mPressedKeys;

        public KeyboardState(params Keys[] keys)
        {
            mPressedKeys = keys == null ? new Keys[0] : (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key)
        {
            return mPressedKeys != null && Array.IndexOf(mPressedKeys, key) >= 0;
        }

        public Keys[] GetPressedKeys()
        {
            return mPressedKeys == null ? new Keys[0] : (Keys[])mPressedKeys.Clone();
        }
    }
}
