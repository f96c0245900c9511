// Stand-in for XNA Game Studio 3.1: input (Mouse, MouseState). There is no mouse: GetState returns
// what Mouse.SetState last set (nothing pressed at first).
namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        static MouseState mState = new MouseState();

        public static MouseState GetState()
        {
            return mState;
        }

        // Stand-in only: sets what GetState returns until the next SetState.
        public static void SetState(MouseState state)
        {
            mState = state;
        }
    }

    public struct MouseState
    {
        int mX, mY, mScrollWheelValue;
        ButtonState mLeftButton, mRightButton;

        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
        {
            mX = x;
            mY = y;
            mScrollWheelValue = scrollWheel;
            mLeftButton = leftButton;
            mRightButton = rightButton;
        }

        public int X { get { return mX; } }
        public int Y { get { return mY; } }
        public int ScrollWheelValue { get { return mScrollWheelValue; } }
        public ButtonState LeftButton { get { return mLeftButton; } }
        public ButtonState RightButton { get { return mRightButton; } }
    }
}
