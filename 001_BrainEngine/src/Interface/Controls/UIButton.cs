/*
 * Interface button control that draws a normal texture and, while highlighted, a highlight texture
 * over the same rectangle. Every constructor marks the control as using input and able to receive
 * focus. The textures come from file names loaded through InterfaceDevice or from a given texture;
 * the Highlight texture has no setter and is only set by the file-name constructors. DrawContents
 * picks layers and alpha from the highlight and visibility states, tinting both layers with the
 * control colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrainEngine.Interface.Controls
{
    public class UIButton : Control
    {
        private Texture2D m_Normal;
        public Texture2D Normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        private Texture2D m_Highlight;
        /// <summary>
        /// Read-only; only the constructors that take file names set it.
        /// </summary>
        public Texture2D Highlight
        {
            get { return m_Highlight; }
        }

        /// <summary>
        /// Leaves both textures null and the rectangle at its defaults; callers assign Normal and
        /// size afterwards.
        /// </summary>
        public UIButton()
        {
            this.m_UsesInput = true;
            this.m_ReceivesFocus = true;
        }

        /// <summary>
        /// The z argument is not stored; either file name may be null to leave that texture unset.
        /// </summary>
        public UIButton(float x, float y, float z, float width, float height, string normal, string highlight)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            if (normal != null)
            {
                m_Normal = InterfaceDevice.LoadTexture(normal);
            }
            if (highlight != null)
            {
                m_Highlight = InterfaceDevice.LoadTexture(highlight);
            }
            m_UsesInput = true;
            m_ReceivesFocus = true;
        }

        public UIButton(float x, float y, string normal, string highlight)
        {
            m_X = x;
            m_Y = y;

            if (normal != null)
                m_Normal = InterfaceDevice.LoadTexture(normal);

            if (highlight != null)
                m_Highlight = InterfaceDevice.LoadTexture(highlight);
            
            // Size is taken from the normal texture, so this constructor requires a non-null
            // normal file name.
            m_Width = m_Normal.Width;
            m_Height = m_Normal.Height;
            m_UsesInput = true;
            m_ReceivesFocus = true;
        }

        public UIButton(float x, float y, float z, float w, float h, Texture2D normal)
        {
            m_X = x;
            m_Y = y;
            m_Normal = normal;
            m_Width = w;
            m_Height = h;
            m_UsesInput = true;
            m_ReceivesFocus = true;
        }
        
        public override void DrawContents()
        {
            float u2 = 1, v2 = 1;
            float u1 = 0, v1 = 0;
            // Control colour tints both layers; only alpha differs between them.
            Color color = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)(Alpha));
            if (StateHighlight != ControlStateHighlight.Dehilighted)
            {
                // While highlighted, the normal layer is drawn only in the Shown state; in other
                // states only the highlight layer appears.
                if (StateVisible == ControlStateVisible.Shown)
                {
                    // If visible draw the normal state
                    InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(u1, v1), new Vector2(u1 + u2, v1), new Vector2(u1, v1 + v2), new Vector2(u1 + u2, v1 + v2), color, color, color, color, m_Normal, this.AlphaBlendEnable, this.SourceBlend, this.DestinationBlend);
                }
                // Draw the highlight state
                float alpha = this.m_AlphaHighlight;

                // During Hiding and Hidden the highlight layer fades with the control's own alpha
                // instead of the highlight alpha.
                if (StateVisible == ControlStateVisible.Hiding || StateVisible == ControlStateVisible.Hidden)
                {
                    alpha = this.m_Alpha;
                }
                
                color = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)(alpha));
                // Unlike Icon, the highlight layer uses the control's own blend settings.
                InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(u1, v1), new Vector2(u1 + u2, v1), new Vector2(u1, v1 + v2), new Vector2(u1 + u2, v1 + v2), color, color, color, color, m_Highlight, this.AlphaBlendEnable, this.SourceBlend, this.DestinationBlend);
            }
            else
            {
                InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(u1, v1), new Vector2(u1 + u2, v1), new Vector2(u1, v1 + v2), new Vector2(u1 + u2, v1 + v2), color, color, color, color, m_Normal, this.AlphaBlendEnable, this.SourceBlend, this.DestinationBlend);
            }
        }

        
    }
}
