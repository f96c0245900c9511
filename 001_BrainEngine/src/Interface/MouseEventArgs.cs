/*
 * Carries one mouse event for the interface layer: the pointer position, the button and click
 * flags, and the scroll amount.
 */
namespace BrainEngine.Interface
{
    public struct MouseEventArgs
    {
        public static MouseEventArgs Zero = new MouseEventArgs();

        public float X, Y;
        public bool LeftButtonDown;
        public bool LeftButtonUp;
        public bool LeftClick;
        public bool DoubleLeftClick;
        public bool RightClick;
        public float ScollWheel;

        /// <summary>
        /// Because this is a struct, each constructor must assign every field; fields a constructor
        /// does not take are set to false or 0. Zero is the all-default value.
        /// </summary>
        public MouseEventArgs(float x, float y)
        {
            X = x;
            Y = y;
            LeftClick = false;
            RightClick = false;
            ScollWheel = 0;
            LeftButtonUp = false;
            LeftButtonDown = false;
            DoubleLeftClick = false;
        }
        public MouseEventArgs(float x, float y, float scroll)
        {
            X = x;
            Y = y;
            LeftClick = false;
            RightClick = false;
            ScollWheel = scroll;
            LeftButtonUp = false;
            LeftButtonDown = false;
            DoubleLeftClick = false;
        }
        public MouseEventArgs(float x, float y, bool left_click, bool right_click)
        {
            X = x;
            Y = y;
            LeftClick = left_click;
            RightClick = right_click;
            ScollWheel = 0;
            LeftButtonUp = false;
            LeftButtonDown = false;
            DoubleLeftClick = false;
        }

    }
}
