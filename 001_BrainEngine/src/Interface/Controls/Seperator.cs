/*
 * Draws a separator control as two nested rectangles in BorderColor, using the control's current
 * alpha and blend settings.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class Seperator : Control
    {
        Color m_BorderColor = Color.DarkCyan;
        bool m_FadeEdges = false;

        public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; } }
        public bool FadeEdges { get { return m_FadeEdges; } set { m_FadeEdges = value; } }

        public override void DrawContents()
        {
            // Alpha is cast to a byte for the color's alpha channel. The RGB values come from
            // BorderColor, but its own alpha is ignored.
            Color color = new Color(BorderColor.R, BorderColor.G, BorderColor.B, (byte)Alpha);
            // The rectangles are inset by 2 px and 3 px on each side. A 100×10 control at (0,0)
            // draws at (2,2,96,6) and then at (3,3,94,4).
            InterfaceDevice.DrawRectangle(
                X + (1 + 1), Y + (1 + 1),
                Width - (2 + 2), Height - (2 + 2),
                color, color, color, color, AlphaBlendEnable, SourceBlend, DestinationBlend);
            InterfaceDevice.DrawRectangle(
                X + (1 + 2), Y + (1 + 2),
                Width - (2 + 4), Height - (2 + 4),
                color, color, color, color, AlphaBlendEnable, SourceBlend, DestinationBlend);
        }
    }
}
