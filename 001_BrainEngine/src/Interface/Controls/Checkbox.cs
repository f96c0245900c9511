/*
 * A clickable control drawn with one of three textures, where each click toggles IsChecked.
 * DrawContents starts from the normal texture and swaps in the highlight texture, if one was
 * loaded, while the control is highlighted or highlighting. The checked texture overrides both.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BrainEngine.Interface;

namespace BrainEngine.Interface.Controls
{
    public class Checkbox : Control
    {
        Texture2D m_Normal;
        public Texture2D Normal
        {
            get { return m_Normal; }
        }

        Texture2D m_Highlight;
        public Texture2D Highlight
        {
            get { return m_Highlight; }
        }

        Texture2D m_Checked;
        public Texture2D Checked
        {
            get { return m_Checked; }
        }

        bool m_IsChecked = false;
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set { m_IsChecked = value; }
        }

        public Checkbox()
            : base()
        {
            this.m_UsesInput = true;
        }


        /// <summary>
        /// Only this constructor subscribes the click handler and sizes the control to the normal
        /// texture. A null path skips loading that texture.
        /// </summary>
        public Checkbox(float x, float y, string normal, string high, string checked_tex)
        {
            m_X = x;
            m_Y = y;
            if (normal != null) m_Normal = Interface.InterfaceDevice.LoadTexture(normal);
            if (high != null) m_Highlight = Interface.InterfaceDevice.LoadTexture(high);
            if (checked_tex != null) m_Checked = Interface.InterfaceDevice.LoadTexture(checked_tex); ;
            m_Width = m_Normal.Width;
            m_Height = m_Normal.Height;
            MouseClick += new MouseEventHandler(Checkbox_MouseClick);
            this.m_UsesInput = true;
        }

        void Checkbox_MouseClick(object sender, MouseEventArgs e)
        {
            m_IsChecked = !m_IsChecked;
        }
        public override void DrawContents()
        {
            float u1 = 0, v1 = 0, u2 = 1, v2 = 1;
            // The tint keeps the control's RGB but takes its alpha from Alpha, cast to byte.
            Color c = new Color(this.m_Color.R, this.m_Color.G, this.m_Color.B, (byte)(this.Alpha));
            Texture2D tsub = m_Normal;
            if (this.StateHighlight == ControlStateHighlight.Highlighted || this.StateHighlight == ControlStateHighlight.Highlighting)
            {
                if (m_Highlight != null)
                    tsub = m_Highlight;
            }
            if (m_IsChecked)
                tsub = m_Checked;

            // The UVs cover the whole texture, from (0,0) to (1,1). They are passed as top-left,
            // top-right, bottom-left, bottom-right, with the same color at every corner.
            InterfaceDevice.DrawRectangle(X,Y,Width,Height, new Vector2(u1, v1), new Vector2(u1+u2, v1), new Vector2(u1, v1 + v2), new Vector2(u1 + u2, v1 + v2), c, c, c, c, tsub, AlphaBlendEnable, SourceBlend, DestinationBlend);

        }


    }
}
