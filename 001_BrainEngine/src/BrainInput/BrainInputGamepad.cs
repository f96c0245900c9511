/*
 * Wraps one XNA gamepad and answers per-frame input questions from two snapshots: the current
 * GamePadState and the one taken on the previous BeginUpdate. BeginUpdate must run once per frame
 * before any query. It shifts the current state into the old slot, reads a fresh state, and
 * derives dead-zoned copies of both thumbsticks. IsButtonPressed reads only the current snapshot,
 * while IsButtonPressedOnce and IsButtonReleased compare current against old to detect edges.
 * Thumbstick directions are treated as virtual buttons, so the UI movement helpers can merge D-pad
 * and left-stick edges through the same edge test.
 */
namespace BrainEngine.BrainInput
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using System;

    public class BrainInputGamepad
    {
        /// <summary>
        /// Per-axis dead zone half-width: components strictly inside (-0.15, 0.15) are forced to
        /// zero, and the same threshold decides when a stick counts as pushed in a direction.
        /// </summary>
        private float tolerance;
        /// <summary>
        /// Snapshot read by the latest BeginUpdate; it holds default values until the first call,
        /// so State and the button and stick queries report released buttons and centred sticks
        /// before then.
        /// </summary>
        private GamePadState mState;
        /// <summary>
        /// Dead-zoned copies of the sticks for this frame; the Old pair holds the previous frame's
        /// dead-zoned values, which the once-only direction tests compare against.
        /// </summary>
        private Vector2 LeftThumbstick;
        private Vector2 RightThumbstick;
        private Vector2 OldLeftThumbstick;
        private Vector2 OldRightThumbstick;
        /// <summary>
        /// Previous frame's raw state; because it is still default on the first frame, a button
        /// already held at startup reports a press edge once.
        /// </summary>
        private GamePadState mOldState;
        private Vector2 mLastLeft;
        private PlayerIndex mIndex;

        /// <summary>
        /// The dead zone is fixed here; no member changes it afterwards.
        /// </summary>
        public BrainInputGamepad(PlayerIndex index)
        {
            this.tolerance = 0.15f;
            this.mIndex = index;
        }

        /// <summary>
        /// Order matters: old values are captured before the new read, so calling this twice in one
        /// frame makes old equal current and swallows every press edge.
        /// </summary>
        public void BeginUpdate()
        {
            this.mOldState = this.mState;
            this.mState = GamePad.GetState(this.mIndex);
            this.OldLeftThumbstick = this.LeftThumbstick;
            this.OldRightThumbstick = this.RightThumbstick;
            this.LeftThumbstick = this.mState.ThumbSticks.Left;
            this.RightThumbstick = this.mState.ThumbSticks.Right;
            // Example: a raw left X of 0.1 becomes 0, while 0.15 survives because the bounds are
            // exclusive; each axis is tested alone, so (0.1, 0.9) becomes (0, 0.9).
            if ((this.LeftThumbstick.X < this.tolerance) && (this.LeftThumbstick.X > -this.tolerance))
            {
                this.LeftThumbstick.X = 0f;
            }
            if ((this.LeftThumbstick.Y < this.tolerance) && (this.LeftThumbstick.Y > -this.tolerance))
            {
                this.LeftThumbstick.Y = 0f;
            }
            if ((this.RightThumbstick.X < this.tolerance) && (this.RightThumbstick.X > -this.tolerance))
            {
                this.RightThumbstick.X = 0f;
            }
            if ((this.RightThumbstick.Y < this.tolerance) && (this.RightThumbstick.Y > -this.tolerance))
            {
                this.RightThumbstick.Y = 0f;
            }
        }

        public void EndUpdate()
        {
        }

        /// <summary>
        /// Returns the dead-zoned vector, so small drift around the centre reads as exactly zero.
        /// </summary>
        public Vector2 LeftThumbDirection()
        {
            return this.LeftThumbstick;
        }

        /// <summary>
        /// True when either dead-zoned axis is nonzero, that is when some axis reached at least
        /// 0.15 in magnitude.
        /// </summary>
        public bool HasLeftThumbDirection()
        {
            return ((this.LeftThumbstick.X != 0f) || (this.LeftThumbstick.Y != 0f));
        }

        public Vector2 RightThumbDirection()
        {
            return this.RightThumbstick;
        }

        public bool HasRightThumbDirection()
        {
            return ((this.RightThumbstick.X != 0f) || (this.RightThumbstick.Y != 0f));
        }

        /// <summary>
        /// Fires only on the frame the D-pad or the left stick first enters the downward direction,
        /// so holding either does not repeat the movement.
        /// </summary>
        public bool HasUIMovementDown()
        {
            return ((this.IsButtonPressedOnce(Buttons.DPadDown) || this.IsButtonPressedOnce(Buttons.LeftThumbstickDown)));
        }

        public bool HasUIMovementUp()
        {
            return ((this.IsButtonPressedOnce(Buttons.DPadUp) || this.IsButtonPressedOnce(Buttons.LeftThumbstickUp)));
        }

        public bool HasUIMovementLeft()
        {
            return ((this.IsButtonPressedOnce(Buttons.DPadLeft) || this.IsButtonPressedOnce(Buttons.LeftThumbstickLeft)));
        }

        public bool HasUIMovementRight()
        {
            return ((this.IsButtonPressedOnce(Buttons.DPadRight) || this.IsButtonPressedOnce(Buttons.LeftThumbstickRight)));
        }

        /// <summary>
        /// Raw trigger value from the current snapshot with no dead zone applied.
        /// </summary>
        public float RightTriggerForce()
        {
            return this.mState.Triggers.Right;
        }

        public float LeftTriggerForce()
        {
            return this.mState.Triggers.Left;
        }

        /// <summary>
        /// Direction tests use strict comparisons against the tolerance on the already dead-zoned
        /// vector, so a component of exactly 0.15 survives the dead zone yet counts as no
        /// direction; down is negative Y.
        /// </summary>
        private bool IsThumbstickDown(Vector2 value)
        {
            return (value.Y < -this.tolerance);
        }

        private bool IsThumbstickUp(Vector2 value)
        {
            return (value.Y > this.tolerance);
        }

        private bool IsThumbstickLeft(Vector2 value)
        {
            return (value.X < -this.tolerance);
        }

        private bool IsThumbstickRight(Vector2 value)
        {
            return (value.X > this.tolerance);
        }

        /// <summary>
        /// Exposes the raw current snapshot, without the thumbstick dead zone.
        /// </summary>
        public GamePadState State
        {
            get
            {
                return this.mState;
            }
        }

        public PlayerIndex Index
        {
            get
            {
                return this.mIndex;
            }
        }

        /// <summary>
        /// Queries the controller directly on each call, independent of the BeginUpdate snapshots.
        /// </summary>
        public bool IsConnected()
        {
            return GamePad.GetCapabilities(this.mIndex).IsConnected;
        }

        /// <summary>
        /// Level check on the current snapshot only: stick directions map to the dead-zoned
        /// vectors, and the listed face, shoulder, Back, Start and D-pad buttons map to their
        /// ButtonState.
        /// </summary>
        public bool IsButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.LeftThumbstickDown:
                    return this.IsThumbstickDown(this.LeftThumbstick);

                case Buttons.LeftThumbstickUp:
                    return this.IsThumbstickUp(this.LeftThumbstick);

                case Buttons.LeftThumbstickLeft:
                    return this.IsThumbstickLeft(this.LeftThumbstick);

                case Buttons.LeftThumbstickRight:
                    return this.IsThumbstickRight(this.LeftThumbstick);

                case Buttons.Back:
                    if (this.mState.Buttons.Back == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.Start:
                    if (this.mState.Buttons.Start == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.A:
                    if (this.mState.Buttons.A == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.B:
                    if (this.mState.Buttons.B == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.X:
                    if (this.mState.Buttons.X == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.Y:
                    if (this.mState.Buttons.Y == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.DPadLeft:
                    if (this.mState.DPad.Left == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.DPadRight:
                    if (this.mState.DPad.Right == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.DPadUp:
                    if (this.mState.DPad.Up == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.DPadDown:
                    if (this.mState.DPad.Down == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.LeftShoulder:
                    if (this.mState.Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.RightShoulder:
                    if (this.mState.Buttons.RightShoulder == ButtonState.Pressed)
                    {
                        return true;
                    }
                    break;

                case Buttons.RightThumbstickUp:
                    return this.IsThumbstickUp(this.RightThumbstick);

                case Buttons.RightThumbstickDown:
                    return this.IsThumbstickDown(this.RightThumbstick);

                case Buttons.RightThumbstickLeft:
                    return this.IsThumbstickLeft(this.RightThumbstick);

                case Buttons.RightThumbstickRight:
                    return this.IsThumbstickRight(this.RightThumbstick);
            }
            // Any button with no case above, such as the stick clicks, and any listed button not
            // currently pressed end here as false.
            return false;
        }

        /// <summary>
        /// Edge check: true only on the frame a button goes from released in the previous snapshot
        /// to pressed in the current one; left-stick directions compare the old and new dead-zoned
        /// vectors instead.
        /// </summary>
        public bool IsButtonPressedOnce(Buttons button)
        {
            // Example: an old left Y of -0.1 is not down and a new Y of -0.5 is, so
            // LeftThumbstickDown fires this frame and stops firing next frame while the stick
            // stays down.
            if (((button == Buttons.LeftThumbstickDown) && this.IsThumbstickDown(this.LeftThumbstick)) && !this.IsThumbstickDown(this.OldLeftThumbstick))
            {
                return true;
            }
            if (((button == Buttons.LeftThumbstickUp) && this.IsThumbstickUp(this.LeftThumbstick)) && !this.IsThumbstickUp(this.OldLeftThumbstick))
            {
                return true;
            }
            if (((button == Buttons.LeftThumbstickLeft) && this.IsThumbstickLeft(this.LeftThumbstick)) && !this.IsThumbstickLeft(this.OldLeftThumbstick))
            {
                return true;
            }
            if (((button == Buttons.LeftThumbstickRight) && this.IsThumbstickRight(this.LeftThumbstick)) && !this.IsThumbstickRight(this.OldLeftThumbstick))
            {
                return true;
            }
            if (((button == Buttons.Back) && (this.mState.Buttons.Back == ButtonState.Pressed)) && (this.mOldState.Buttons.Back == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.Start) && (this.mState.Buttons.Start == ButtonState.Pressed)) && (this.mOldState.Buttons.Start == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.A) && (this.mState.Buttons.A == ButtonState.Pressed)) && (this.mOldState.Buttons.A == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.B) && (this.mState.Buttons.B == ButtonState.Pressed)) && (this.mOldState.Buttons.B == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.X) && (this.mState.Buttons.X == ButtonState.Pressed)) && (this.mOldState.Buttons.X == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.Y) && (this.mState.Buttons.Y == ButtonState.Pressed)) && (this.mOldState.Buttons.Y == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.DPadLeft) && (this.mState.DPad.Left == ButtonState.Pressed)) && (this.mOldState.DPad.Left == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.DPadRight) && (this.mState.DPad.Right == ButtonState.Pressed)) && (this.mOldState.DPad.Right == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.DPadUp) && (this.mState.DPad.Up == ButtonState.Pressed)) && (this.mOldState.DPad.Up == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.DPadDown) && (this.mState.DPad.Down == ButtonState.Pressed)) && (this.mOldState.DPad.Down == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.LeftShoulder) && (this.mState.Buttons.LeftShoulder == ButtonState.Pressed)) && (this.mOldState.Buttons.LeftShoulder == ButtonState.Released))
            {
                return true;
            }
            if (((button == Buttons.RightShoulder) && (this.mState.Buttons.RightShoulder == ButtonState.Pressed)) && (this.mOldState.Buttons.RightShoulder == ButtonState.Released))
            {
                return true;
            }
            // Right-stick directions have no test in this method and give false.
            if (((button == Buttons.RightStick) && (this.mState.Buttons.RightStick == ButtonState.Pressed)) && (this.mOldState.Buttons.RightStick == ButtonState.Released))
            {
                return true;
            }
            return (((button == Buttons.LeftStick) && (this.mState.Buttons.LeftStick == ButtonState.Pressed)) && (this.mOldState.Buttons.LeftStick == ButtonState.Released));
        }

        /// <summary>
        /// Detects the release edge, pressed last frame and released now, and only for Buttons.A;
        /// any other button yields false.
        /// </summary>
        public bool IsButtonReleased(Buttons button)
        {
            return ((button == Buttons.A) && ((this.mState.Buttons.A == ButtonState.Released) && (this.mOldState.Buttons.A == ButtonState.Pressed)));
        }
    }
}
