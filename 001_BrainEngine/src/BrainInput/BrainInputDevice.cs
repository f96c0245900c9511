/*
 * Polls four gamepads and the keyboard once per frame and answers input queries from that state.
 * BeginUpdate forwards to each pad and then compares the keyboard with the previous poll to raise
 * eventCharEntered for newly pressed keys. EndUpdate forwards to each pad, so queries belong
 * between the two calls. The Any and UI movement queries scan the pads in slot order and stop at
 * the first pad that matches.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
namespace BrainEngine.BrainInput
{
    public class BrainInputDevice
    {
        public static BrainInputDevice Singleton;
        /// <summary>
        /// Slot i holds the pad for PlayerIndex i, which the queries rely on when they cast the
        /// loop index back to a PlayerIndex.
        /// </summary>
        private BrainInputGamepad[] mGamepads = new BrainInputGamepad[4];
        public BrainInputGamepad[] Gamepads
        {
            get { return mGamepads; }
        }
        /// <summary>
        /// Raised once for each key that goes down: letters (upper case with shift), digits, space
        /// and backspace, as the character of its code.
        /// </summary>
        public event Action<char> eventCharEntered;
        private KeyboardState mKeyboardState;

        public BrainInputDevice( IntPtr game_window)
        {
            mGamepads[0] = new BrainInputGamepad(PlayerIndex.One);
            mGamepads[1] = new BrainInputGamepad(PlayerIndex.Two);
            mGamepads[2] = new BrainInputGamepad(PlayerIndex.Three);
            mGamepads[3] = new BrainInputGamepad(PlayerIndex.Four);
        }

        public bool IsAnyControllerButtonPressedOnce(Buttons button)
        {
            PlayerIndex? playerindex = null;
            return IsAnyControllerButtonPressedOnce(button, out playerindex);
        }
        public bool IsAnyControllerButtonPressed(Buttons button)
        {
            PlayerIndex? playerindex = null;
            return IsAnyControllerButtonPressed(button, out playerindex);
        }
        /// <summary>
        /// Reports the first pad in slot order: if pads Two and Four both match, playerindex is
        /// Two. playerindex is null when none match.
        /// </summary>
        public bool IsAnyControllerButtonPressedOnce(Buttons button,
            out PlayerIndex? playerindex)
        {
            playerindex = null;
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].IsButtonPressedOnce(button) == true)
                {
                    playerindex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }
        public bool IsAnyControllerButtonPressed(Buttons button, out PlayerIndex? playerindex)
        {
            playerindex = null;
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].IsButtonPressed(button))
                {
                    playerindex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True if any one pad reports downward UI movement; which pad it was is not reported.
        /// </summary>
        public bool HasUIMovementDown()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].HasUIMovementDown() == true)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasUIMovementUp()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].HasUIMovementUp() == true)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasUIMovementLeft()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].HasUIMovementLeft() == true)
                {
                    return true;
                }
            }
            return false;
        }
        public bool HasUIMovementRight()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                if (mGamepads[i].HasUIMovementRight() == true)
                {
                    return true;
                }
            }
            return false;
        }

        private bool Is32Bit
        {
            get { return IntPtr.Size == 4; }
        }
        public void BeginUpdate()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                mGamepads[i].BeginUpdate();
            }
            // On the first call the stored state has no keys down, so every key held at that
            // moment counts as newly pressed.
            KeyboardState old = mKeyboardState;
            mKeyboardState = Keyboard.GetState();
            bool shift = mKeyboardState.IsKeyDown(Keys.LeftShift) || mKeyboardState.IsKeyDown(Keys.RightShift);
            foreach (Keys key in mKeyboardState.GetPressedKeys())
            {
                // With no subscriber the key is dropped, not queued for later.
                if (old.IsKeyDown(key) || eventCharEntered == null) continue;
                // Key codes for A to Z equal the upper-case character codes, so A (65) gives 'A'
                // with shift and 65 + 32 = 97, 'a', without. Space, Back and D0 to D9 map straight
                // to ' ', backspace and '0' to '9'.
                if (key >= Keys.A && key <= Keys.Z)
                    eventCharEntered((char)(shift ? (int)key : (int)key + 32));
                else if (key == Keys.Space || key == Keys.Back || (key >= Keys.D0 && key <= Keys.D9))
                    eventCharEntered((char)key);
            }
        }
        public void EndUpdate()
        {
            for (int i = 0; i < mGamepads.Length; i++)
            {
                mGamepads[i].EndUpdate();
            }
        }
    }
}
