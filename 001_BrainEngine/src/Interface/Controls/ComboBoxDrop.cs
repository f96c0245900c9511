/*
 * Draws a bevelled drop-down panel: a dark red background over the whole area, then four corner
 * pieces and four edge strips from eight textures loaded once per instance. Every piece is alpha
 * blended with SourceAlpha over InverseSourceAlpha and maps its texture once across its rectangle,
 * so edges are stretched rather than tiled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class ComboBoxDrop
    {
        /// <summary>
        /// Index order is fixed and Draw depends on it: 0 to 3 are the top-left, top-right,
        /// bottom-left and bottom-right corners, 4 to 7 the top, bottom, left and right edges.
        /// </summary>
        private Texture2D[] m_Textures;
        /// <summary>
        /// Each new instance makes all eight Load calls.
        /// </summary>
        public ComboBoxDrop()
        {
            m_Textures = new Texture2D[8];
            m_Textures[0] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\top_left");
            m_Textures[1] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\top_right");
            m_Textures[2] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\bottom_left");
            m_Textures[3] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\bottom_right");

            m_Textures[4] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\top");
            m_Textures[5] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\bottom");
            m_Textures[6] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\left");
            m_Textures[7] = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>("content\\textures\\interface\\combo_drop\\right");
        }

        /// <summary>
        /// x and y are the top-left corner and w and h the full size, including the bevel.
        /// </summary>
        public void Draw(float x, float y, float w, float h)
        {
            // UVs from 0 to 1 map each texture exactly once onto its rectangle.
            float uvx = 0;
            float uvy = 0;
            float uvw = 1;
            float uvh = 1;
            // This white tint is used for all eight bevel pieces.
            Color BevelColor = Color.White;
            // The background is drawn as the white texture tinted with this DarkRed.
            Color BackWhiteColor = Color.DarkRed;
            // Corners are BevelSize by BevelSize squares. Between them the top strip is 5 high and
            // the bottom 4, the left strip 6 wide and the right 4, each against the outer edge.
            // With w = 180 and h = 124 the top and bottom strips are 166 wide and the side strips
            // 110 high; w or h under 14 gives negative strip sizes.
            float BevelSize = 7;
            /// Back
            InterfaceDevice.DrawRectangle(x, y, w, h, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BackWhiteColor, BackWhiteColor, BackWhiteColor, BackWhiteColor, BrainGraphics.GraphicDevice.WhiteTexture, true, Blend.SourceAlpha, Blend.InverseSourceAlpha);

            ///Top Left
            InterfaceDevice.DrawRectangle(x, y, BevelSize, BevelSize, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[0], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            ///Top
            InterfaceDevice.DrawRectangle(x + BevelSize, y, w - (BevelSize * 2), BevelSize - 2, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[4], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            ///Top Right
            InterfaceDevice.DrawRectangle(x + w - BevelSize, y, BevelSize, BevelSize, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[1], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);


            ///Bottom Left
            InterfaceDevice.DrawRectangle(x, y + h - BevelSize, BevelSize, BevelSize, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[2], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            ///Bottom
            InterfaceDevice.DrawRectangle(x + BevelSize, y + h - 4, w - (BevelSize * 2), 4, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[5], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            ///Bottom Right
            InterfaceDevice.DrawRectangle(x + w - BevelSize, y + h - BevelSize, BevelSize, BevelSize, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[3], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);

            ///Left
            InterfaceDevice.DrawRectangle(x, (y + BevelSize), BevelSize - 1, h - (BevelSize * 2), new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[6], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
            ///Right
            InterfaceDevice.DrawRectangle(x + w - 4, (y + BevelSize), 4, h - (BevelSize * 2), new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), BevelColor, BevelColor, BevelColor, BevelColor, m_Textures[7], true, Blend.SourceAlpha, Blend.InverseSourceAlpha);
        }
    }
}
