/*
 * Covers the whole virtual screen with one untextured color. Its alpha comes from the control's
 * m_Alpha, so changing that alpha fades the overlay in or out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    /// <summary>
    /// A control that draws a colored overlay over the whole virtual screen
    /// </summary>
    public class TransitionScreen : Control
    {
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
            // m_Alpha is cast to a byte, so it is expected to be in the 0-255 range.
            Color cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)m_Alpha);
            InterfaceDevice.DrawRectangle(X, Y, Width, Height, cc, cc, cc, cc, AlphaBlendEnable, SourceBlend, DestinationBlend);

        }
    }
}
