/*
 * Interface control that draws one texture stretched over its rectangle with the control's alpha
 * and blend settings. When the control is in any highlight state other than Dehilighted and a
 * highlight texture is set, the same rectangle is drawn again with that texture, using additive
 * blending and the highlight alpha. Textures come either from a file name loaded through
 * InterfaceDevice or from a ready texture object. The z argument of both constructors is not
 * stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrainEngine.Interface.Controls
{
    public class Icon : Control
    {
        private Texture2D m_Texture;
        public Texture2D Texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        private Texture2D m_TextureHighlighted;
        public Texture2D TextureHighlighted
        {
            get { return m_TextureHighlighted; }
            set { m_TextureHighlighted = value; }
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="image_file_name"></param>
        public Icon(float x, float y,  float z, float width, float height, string image_file_name)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;

            // A null file name leaves the texture null, which is then passed unchanged to
            // DrawRectangle.
            if (image_file_name != null)
            {
                m_Texture = InterfaceDevice.LoadTexture(image_file_name);
            }
        }

        public Icon(float x, float y, float z, float width, float height, Texture2D icon)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            m_Texture = icon;
        }

        public override void DrawContents()
        {
            float u2 = 1, v2 = 1;
            float u1 = 0, v1 = 0;
            float u1highlight = 0;
            // White tint, so only alpha changes the texture's look; Alpha is cast straight to a
            // byte.
            Color color = new Color(255, 255, 255, (byte)(Alpha));
            // UVs run from 0 to 1 across the rectangle, so the whole texture is stretched to Width
            // by Height.
            InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(u1, v1), new Vector2(u1 + u2, v1), new Vector2(u1, v1 + v2), new Vector2(u1 + u2, v1 + v2), color, color, color, color, Texture, this.AlphaBlendEnable, this.SourceBlend, this.DestinationBlend);
            if (StateHighlight != ControlStateHighlight.Dehilighted)
            {
                if (m_TextureHighlighted != null)
                {
                    color = new Color(255, 255, 255, (byte)(this.AlphaHighlight));
                    // Blend One and One adds the highlight colours onto the base image regardless
                    // of the control's own blend settings.
                    InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(u1highlight, v1), new Vector2(u1highlight + u2, v1), new Vector2(u1highlight, v1 + v2), new Vector2(u1highlight + u2, v1 + v2), color, color, color, color, m_TextureHighlighted, true, Blend.One, Blend.One);
                }
            }
        }
        
    }
}
