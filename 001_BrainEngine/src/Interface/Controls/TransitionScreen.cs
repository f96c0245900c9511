using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    /// <summary>
    /// A control that draws a colored overlay over the whole virtual screen
    /// </summary>
    public class TransitionScreen : Control
    {
        /// <summary>
        /// The depth argument is accepted but not used.
        /// </summary>
        public TransitionScreen(Color color, float depth)
        {
            m_Color = color;
            X = 0;
            Y = 0;
            Width = InterfaceDevice.VirtualWidth;
            Height = InterfaceDevice.VirtualHeight;
   
        }

        public override void DrawContents()
        {
            float uv2_x = 1.0f;
            float uv2_y = 1.0f;

            float uv1_x = 0.0f;
            float uv1_y = 0.0f;

            // The fill uses no texture, so the overlay is a solid color whose strength is set by
            // m_Alpha.
            Color cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)m_Alpha);
            InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(uv1_x, uv1_y), new Vector2(uv1_x + uv2_x, uv1_y),
                                    new Vector2(uv1_x, uv1_y + uv2_y), new Vector2(uv1_x + uv2_x, uv1_y + uv2_y), cc, cc, cc, cc, null,
                                    AlphaBlendEnable, SourceBlend, DestinationBlend);

        }
    }
}
