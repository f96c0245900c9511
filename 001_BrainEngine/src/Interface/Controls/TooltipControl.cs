/*
 * Draws a tooltip frame: a black background that follows the control's Alpha and extends 4 beyond
 * each side, and four 12-wide border strips around it whose textures repeat along their length.
 * Border alpha is capped at MaxAlpha, set to 230 in the constructor, while the background is not
 * capped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class TooltipControl : Control
    {
        private Texture2D m_TextureHorizontal;
        private Texture2D m_TextureVertical;

        public Texture2D TextureHorizontal
        {
            get { return m_TextureHorizontal; }
            set { m_TextureHorizontal = value; }
        }

        public Texture2D TextureVertical
        {
            get { return m_TextureVertical; }
            set { m_TextureVertical = value; }
        }

        /// <summary>
        /// horizontal and vertical are content names loaded at once; the size starts at 200 by 200.
        /// </summary>
        public TooltipControl(float depth, string horizontal, string vertical)
        {
            m_Width = 200;
            m_Height = 200;
            MaxAlpha = 230;
            m_TextureHorizontal = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>(horizontal);
            m_TextureVertical = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>(vertical);
        }

        public override void DrawContents()
        {
            Color BackColor = new Color(0, 0, 0, (byte)Alpha);
            float BorderAlpha = Alpha;
            // At full Alpha 255 the border is drawn at 230 while the background stays at 255.
            if (Alpha >= MaxAlpha)
            {
                BorderAlpha = MaxAlpha;
            }
            Color BorderColor = new Color(255, 255, 255, (byte)BorderAlpha);
            // Strips lie 12 outside the control, so the top one spans Y - 12 to Y and overlaps the
            // background's 4 extra rows.
            float BorderWidth = 12;
            float BorderHeight = 12;
            /// Back
            InterfaceDevice.DrawRectangle(X - 4, Y - 4, Width + 8, Height + 8, BackColor, BackColor, BackColor, BackColor, AlphaBlendEnable, SourceBlend, DestinationBlend);

            // u runs from 0 to RepeatX along a horizontal strip, so each texture width of pixels
            // maps one 0 to 1 span of u: Width 200 with a 32-wide texture gives (200 + 24) / 32 =
            // 7 spans. RepeatY does the same for the side strips using the vertical texture's
            // height.
            float RepeatX = (Width + BorderWidth * 2) / m_TextureHorizontal.Width;
            float RepeatY = (Height + BorderHeight * 2) / m_TextureVertical.Height;
            ///Top
            InterfaceDevice.DrawRectangle(X - BorderWidth, Y - BorderHeight, Width + BorderWidth * 2, BorderHeight, new Vector2(0, 0), new Vector2(RepeatX, 0), new Vector2(0, 1), new Vector2(RepeatX, 1), BorderColor, BorderColor, BorderColor, BorderColor, m_TextureHorizontal, AlphaBlendEnable, SourceBlend, DestinationBlend);
            ///Bottom
            InterfaceDevice.DrawRectangle(X - BorderWidth, Y + Height, Width + BorderWidth * 2, BorderHeight, new Vector2(0, 0), new Vector2(RepeatX, 0), new Vector2(0, 1), new Vector2(RepeatX, 1), BorderColor, BorderColor, BorderColor, BorderColor, m_TextureHorizontal, AlphaBlendEnable, SourceBlend, DestinationBlend);
            ///Left
            InterfaceDevice.DrawRectangle(X - BorderWidth, Y - BorderHeight, BorderWidth, Height + BorderHeight * 2, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, RepeatY), new Vector2(1, RepeatY), BorderColor, BorderColor, BorderColor, BorderColor, m_TextureVertical, AlphaBlendEnable, SourceBlend, DestinationBlend);
            ///Right
            InterfaceDevice.DrawRectangle(X + Width, Y - BorderWidth, BorderWidth, Height + BorderHeight * 2, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, RepeatY), new Vector2(1, RepeatY), BorderColor, BorderColor, BorderColor, BorderColor, m_TextureVertical, AlphaBlendEnable, SourceBlend, DestinationBlend);
        }
    }
}
