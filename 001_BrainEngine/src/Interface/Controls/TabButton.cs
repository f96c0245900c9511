/*
 * A tab button that draws its selected or unselected texture depending on TabSelected. When the
 * control is highlighted and a highlight texture exists, it draws that texture over the top. The
 * text is anchored at the horizontal middle of the button, a little below its vertical middle. The
 * constructors load textures by name through InterfaceDevice, and a null name leaves that texture
 * null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class TabButton : Control
    {
        Texture2D m_Selected;
        Texture2D m_UnSelected;
        Texture2D m_HighlightedTexture;
        bool m_TabSelected;

        public Texture2D Selected
        {
            get { return m_Selected; }
        }

        public Texture2D UnSelected
        {
            get { return m_UnSelected; }
        }

        public Texture2D HighlightedTexture
        {
            get { return m_HighlightedTexture; }
        }

        public bool TabSelected
        {
            get
            {
                return m_TabSelected;
            }
            set
            {
                m_TabSelected = value;
            }
        }

        public float TextHeightDivider
        {
            get { return mTextHeightDivider; }
            set { mTextHeightDivider = value; }
        }
        /// <summary>
        /// The text's Y is Y + Height / TextHeightDivider. With the default 1.93 and Height 40,
        /// that is Y + about 20.7, slightly below the middle.
        /// </summary>
        private float mTextHeightDivider = 1.93f;

        /// <summary>
        /// Takes its size from the arguments and enables input.
        /// </summary>
        public TabButton(float x, float y, float z, float width, float height, string selected, string unselected, string highlited)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            if (selected != null)
            {
                m_Selected = InterfaceDevice.LoadTexture(selected);
            }
            if (unselected != null)
            {
                m_UnSelected = InterfaceDevice.LoadTexture(unselected);
            }
            if (highlited != null)
            {
                m_HighlightedTexture = InterfaceDevice.LoadTexture(highlited);
            }
            m_UsesInput = true;
        }

        /// <summary>
        /// Takes its size from the selected texture, so selected must name a texture.
        /// </summary>
        public TabButton(float x, float y, string selected, string unselected)
        {
            m_X = x;
            m_Y = y;
            if (selected != null)
            {
                m_Selected = InterfaceDevice.LoadTexture(selected);
            }
            if (unselected != null)
            {
                m_UnSelected = InterfaceDevice.LoadTexture(unselected);
            }
            m_Width = m_Selected.Width;
            m_Height = m_Selected.Height;
            m_UsesInput = true;
        }

        /// <summary>
        /// Takes an explicit size like the first constructor, but loads no highlight texture and
        /// leaves m_UsesInput at its default.
        /// </summary>
        public TabButton(float x, float y, float z, float width, float height, string selected, string unselected)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            if (selected != null)
            {
                m_Selected = InterfaceDevice.LoadTexture(selected);
            }
            if (unselected != null)
            {
                m_UnSelected = InterfaceDevice.LoadTexture(unselected);
            }
        }

        public override void DrawContents()
        {
            // The UVs cover the whole texture, with corners (0,0), (1,0), (0,1) and (1,1).
            float uv1_x = 0.0f;
            float uv1_y = 0.0f;

            float uv2_x = 1.0f;
            float uv2_y = 1.0f;
            // Alpha is cast to a byte, so it is expected to be in the 0-255 range.
            Color cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)Alpha);

            Texture2D tex = m_UnSelected;
            if (m_TabSelected)
            {
                tex = m_Selected;
            }


            InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(uv1_x, uv1_y), new Vector2(uv1_x + uv2_x, uv1_y),
                                    new Vector2(uv1_x, uv1_y + uv2_y), new Vector2(uv1_x + uv2_x, uv1_y + uv2_y), cc, cc, cc, cc, tex,
                                    AlphaBlendEnable, SourceBlend, DestinationBlend);

            // The overlay uses AlphaHighlight instead of Alpha. It is drawn in any highlight state
            // except Dehilighted.
            if ((StateHighlight != ControlStateHighlight.Dehilighted) && (m_HighlightedTexture != null))
            {
                cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)AlphaHighlight);

                InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(uv1_x, uv1_y), new Vector2(uv1_x + uv2_x, uv1_y),
                                        new Vector2(uv1_x, uv1_y + uv2_y), new Vector2(uv1_x + uv2_x, uv1_y + uv2_y), cc, cc, cc, cc, m_HighlightedTexture,
                                        AlphaBlendEnable, SourceBlend, DestinationBlend);
            }

            if (Text != null)
            {
                // Sets the position on m_Text, the field behind Text, so DrawText uses it. The
                // text is drawn in white, whatever m_Color is.
                m_Text.Position = new Vector3((Width / 2) + X, Y + Height / mTextHeightDivider, 0.5f);

                InterfaceDevice.DrawText(this.Text, this.Font, Color.White, Alpha);
            }
        }
    }
}
