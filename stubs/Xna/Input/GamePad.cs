// Stand-in for XNA Game Studio 3.1: input (GamePad, GamePadState and its parts, GamePadCapabilities).
// Player one is connected; its state comes from the frame's line of standard input (see Game.Run)
// or from GamePad.SetState.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        /// <summary>
        /// Player one starts connected with nothing pressed, and players two to four stay
        /// disconnected because the default struct leaves IsConnected false; XNA reads the real
        /// controllers instead.
        /// </summary>
        static GamePadState[] mStates = { FromButtons(0), new GamePadState(), new GamePadState(), new GamePadState() };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            lock (mStates)
                return mStates[(int)playerIndex];
        }

        /// <summary>
        /// Only IsConnected is filled in, copied from the stored state, while XNA's capabilities
        /// also report the pad type and which controls the pad has.
        /// </summary>
        public static GamePadCapabilities GetCapabilities(PlayerIndex playerIndex)
        {
            return new GamePadCapabilities(GetState(playerIndex).IsConnected);
        }

        // Stand-in only: sets what GetState returns for the player until the next SetState.
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            lock (mStates)
                mStates[(int)playerIndex] = state;
        }

        // A connected pad holding exactly these buttons: a stick direction pushes the stick fully,
        // a trigger is pulled fully.
        internal static GamePadState FromButtons(Buttons buttons)
        {
            return new GamePadState(
                new GamePadThumbSticks(
                    Stick(buttons, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight, Buttons.LeftThumbstickDown, Buttons.LeftThumbstickUp),
                    Stick(buttons, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight, Buttons.RightThumbstickDown, Buttons.RightThumbstickUp)),
                new GamePadTriggers(Axis(buttons, Buttons.LeftTrigger), Axis(buttons, Buttons.RightTrigger)),
                new GamePadButtons(buttons),
                new GamePadDPad(Of(buttons, Buttons.DPadUp), Of(buttons, Buttons.DPadDown), Of(buttons, Buttons.DPadLeft), Of(buttons, Buttons.DPadRight)));
        }

        static float Axis(Buttons buttons, Buttons button) { return (buttons & button) != 0 ? 1f : 0f; }

        static Vector2 Stick(Buttons buttons, Buttons left, Buttons right, Buttons down, Buttons up)
        {
            return new Vector2(Axis(buttons, right) - Axis(buttons, left), Axis(buttons, up) - Axis(buttons, down));
        }

        internal static ButtonState Of(Buttons buttons, Buttons button)
        {
            return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadCapabilities
    {
        bool mIsConnected;

        internal GamePadCapabilities(bool isConnected) { mIsConnected = isConnected; }

        public bool IsConnected { get { return mIsConnected; } }
    }

    public struct GamePadButtons
    {
        internal Buttons mButtons;

        public GamePadButtons(Buttons buttons) { mButtons = buttons; }

        public ButtonState A { get { return GamePad.Of(mButtons, Buttons.A); } }
        public ButtonState B { get { return GamePad.Of(mButtons, Buttons.B); } }
        public ButtonState X { get { return GamePad.Of(mButtons, Buttons.X); } }
        public ButtonState Y { get { return GamePad.Of(mButtons, Buttons.Y); } }
        public ButtonState Back { get { return GamePad.Of(mButtons, Buttons.Back); } }
        public ButtonState Start { get { return GamePad.Of(mButtons, Buttons.Start); } }
        public ButtonState LeftShoulder { get { return GamePad.Of(mButtons, Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return GamePad.Of(mButtons, Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return GamePad.Of(mButtons, Buttons.LeftStick); } }
        public ButtonState RightStick { get { return GamePad.Of(mButtons, Buttons.RightStick); } }
    }

    public struct GamePadDPad
    {
        ButtonState mUp, mDown, mLeft, mRight;

        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
        {
            mUp = upValue;
            mDown = downValue;
            mLeft = leftValue;
            mRight = rightValue;
        }

        public ButtonState Up { get { return mUp; } }
        public ButtonState Down { get { return mDown; } }
        public ButtonState Left { get { return mLeft; } }
        public ButtonState Right { get { return mRight; } }
    }

    public struct GamePadThumbSticks
    {
        Vector2 mLeft, mRight;

        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            mLeft = leftThumbstick;
            mRight = rightThumbstick;
        }

        public Vector2 Left { get { return mLeft; } }
        public Vector2 Right { get { return mRight; } }
    }

    public struct GamePadTriggers
    {
        float mLeft, mRight;

        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            mLeft = leftTrigger;
            mRight = rightTrigger;
        }

        public float Left { get { return mLeft; } }
        public float Right { get { return mRight; } }
    }

    /// <summary>
    /// XNA's GamePadState also has IsButtonUp and PacketNumber, which this stub does not offer.
    /// </summary>
    public struct GamePadState
    {
        GamePadThumbSticks mThumbSticks;
        GamePadTriggers mTriggers;
        GamePadButtons mButtons;
        GamePadDPad mDPad;
        bool mIsConnected;

        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            mThumbSticks = thumbSticks;
            mTriggers = triggers;
            mButtons = buttons;
            mDPad = dPad;
            mIsConnected = true;
        }

        public bool IsConnected { get { return mIsConnected; } }
        public GamePadThumbSticks ThumbSticks { get { return mThumbSticks; } }
        public GamePadTriggers Triggers { get { return mTriggers; } }
        public GamePadButtons Buttons { get { return mButtons; } }
        public GamePadDPad DPad { get { return mDPad; } }

        // True when every button in the given flags is down; sticks and triggers count past half way.
        public bool IsButtonDown(Buttons button)
        {
            Buttons down = mButtons.mButtons;
            if (mDPad.Up == ButtonState.Pressed) down |= Input.Buttons.DPadUp;
            if (mDPad.Down == ButtonState.Pressed) down |= Input.Buttons.DPadDown;
            if (mDPad.Left == ButtonState.Pressed) down |= Input.Buttons.DPadLeft;
            if (mDPad.Right == ButtonState.Pressed) down |= Input.Buttons.DPadRight;
            if (mTriggers.Left > 0.5f) down |= Input.Buttons.LeftTrigger;
            if (mTriggers.Right > 0.5f) down |= Input.Buttons.RightTrigger;
            if (mThumbSticks.Left.X < -0.5f) down |= Input.Buttons.LeftThumbstickLeft;
            if (mThumbSticks.Left.X > 0.5f) down |= Input.Buttons.LeftThumbstickRight;
            if (mThumbSticks.Left.Y < -0.5f) down |= Input.Buttons.LeftThumbstickDown;
            if (mThumbSticks.Left.Y > 0.5f) down |= Input.Buttons.LeftThumbstickUp;
            if (mThumbSticks.Right.X < -0.5f) down |= Input.Buttons.RightThumbstickLeft;
            if (mThumbSticks.Right.X > 0.5f) down |= Input.Buttons.RightThumbstickRight;
            if (mThumbSticks.Right.Y < -0.5f) down |= Input.Buttons.RightThumbstickDown;
            if (mThumbSticks.Right.Y > 0.5f) down |= Input.Buttons.RightThumbstickUp;
            return button != 0 && (down & button) == button;
        }
    }
}
