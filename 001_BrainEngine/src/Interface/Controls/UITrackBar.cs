/*
 * A horizontal slider. The control itself is the knob, drawn and hit-tested at X, while the track
 * is drawn at the fixed mBackgroundX. Dragging with the left mouse button turns the mouse X into a
 * fraction of the track width. SliderPercentage then turns that 0-1 fraction back into a knob X.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class UITrackBar : Control
    {
        Texture2D mBackgroundTexture;
        Texture2D mSliderTexture;
        /// <summary>
        /// Clamps the value to 0-1 and moves the knob between fixed offsets of -10 and 215 pixels
        /// from the track's X. These offsets do not depend on the track's width. For example, 0.5
        /// puts the knob 102.5 pixels right of mBackgroundX.
        /// </summary>
        public float SliderPercentage
        {
            get { return mSliderPercentage; }
            set
            {
                mSliderPercentage = MathHelper.Clamp(value, 0f, 1f);
                X = mBackgroundX + Helper.Lerp(-10f, 215f, SliderPercentage);
            }
        } //0 = left , 1 = right

        /// <summary>
        /// True while a drag is in progress. A press inside the knob sets it, and releasing the
        /// left button anywhere clears it.
        /// </summary>
        bool m_AllowMovement;
        float mSliderPercentage;
        float mBackgroundX;

        public UITrackBar()
        {
            m_UsesInput = true;
        }

        /// <summary>
        /// The slider texture must name a texture, since its size becomes the control's size for
        /// hit-testing.
        /// </summary>
        public UITrackBar(float x, float y, string background, string slider)
        {
            if(background != null)
            {
                mBackgroundTexture = InterfaceDevice.LoadTexture(background); 
            }
            if(slider != null)
            {
                mSliderTexture = InterfaceDevice.LoadTexture(slider);
            }

            mBackgroundX = x;
            m_X = x;
            m_Y = y;
            m_Width = mSliderTexture.Width;
            m_Height = mSliderTexture.Height;
            m_UsesInput = true;
        }

        public override void UpdateInput(MouseEventArgs e)
        {
            base.UpdateInput(e);

            if (e.LeftButtonDown)
            {
                if (IsMouseInsideControl(new Vector2(e.X, e.Y)))
                {
                     m_AllowMovement = true;
                }    
            }
            if (e.LeftButtonUp)
            {
                m_AllowMovement = false;
            }

            if (m_AllowMovement)
            {

                // For example, with the track at x 100 and 250 pixels wide, a mouse at x 225 gives
                // (225 - 100) / 250 = 0.5.
                float percentage = e.X - mBackgroundX;
                percentage = percentage / mBackgroundTexture.Width;

                if (percentage >= 1.0f)
                {
                    percentage = 1.0f;
                }
                if (percentage <= 0f)
                {
                    percentage = 0.0f;
                }

                this.SliderPercentage = percentage;
                X = mBackgroundX + Helper.Lerp(-10f, 215f, SliderPercentage);
            }

        }

        public override void DrawContents()
        {
            Color cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)Alpha);

            // The track is drawn 8 pixels below Y and 5 pixels taller than its texture.
            InterfaceDevice.DrawSprite(mBackgroundX, Y + 8, mBackgroundTexture.Width, mBackgroundTexture.Height + 5, mBackgroundTexture, cc, EffectID, SpriteEffects);
            InterfaceDevice.DrawSprite(X, Y, mSliderTexture.Width, mSliderTexture.Height, mSliderTexture, cc, EffectID, SpriteEffects);
        }
    }
}
