/*
 * Draws a text string at the control's position through InterfaceDevice, using its font, color and
 * alpha. The constructors create the Text either empty with a capacity or from given characters,
 * and Scale reads and writes the text's scale factor.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BrainEngine.Interface.Controls
{
    public class Label : Control
    {
        #region Instance Uniform
        public Label(float x, float y, int capacity)
        {
            m_X = x;
            m_Y = y;
            m_Text = new Text(capacity);
            m_Text.Position = new Vector3(x, y, 0f);
        }
        public Label(float x, float y, float z, string chars)
        {
            m_X = x;
            m_Y = y;
            m_Text = new Text(chars);
            m_Text.Position = new Vector3(x, y, z);
        }
        /// <summary>
        /// Only this constructor sets the color.
        /// </summary>
        public Label(float x, float y, float z, string chars, Color color)
        {
            m_X = x;
            m_Y = y;
            m_Text = new Text(chars);
            m_Color = color;
            m_Text.Position = new Vector3(x, y, z);
        }
        #endregion
        #region Public Variables
        public float Scale
        {
            get
            {
                return m_Text.ScaleFactor;
            }
            set
            {
                m_Text.ScaleFactor = value;
            }
        }
        #endregion
        #region Draw Function
        /// <summary>
        /// Moves the text to X and Y at depth 0 on every draw. A z passed to a constructor is
        /// therefore replaced at the first draw, and later moves of the control are picked up.
        /// </summary>
        public override void DrawContents()
        {
            if (this.Text == null)
            {
                return;
            }
            this.Text.Position = new Vector3(X, Y, 0f);
            InterfaceDevice.DrawText(this.Text, this.Font, m_Color, Alpha);
        }
        #endregion
    }
}
