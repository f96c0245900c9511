/*
 * Draws a textured header showing the selected label; each click toggles an open state in which a
 * ComboBoxDrop panel and the item labels are drawn below it, the item at mSelectedIndex in yellow.
 * Opening registers this control as InterfaceDevice.ComboBoxOpen and closing sets
 * mCloseNextUpdate. Listeners hear of selection changes only through Trigger_SelectedItemChanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.BrainGraphics;
using BrainEngine.Interface;

namespace BrainEngine.Interface.Controls
{
    /// <summary>
    /// Combo box does not contain controls.  This is old and should NEVER be used.
    /// </summary>
    public class ComboBox : Control
    {
        public event ComboSelectionEventHandler SelectedItemChanged;
        /// <summary>
        /// Passes this control as sender whatever is given in sender, and does nothing when no
        /// handler is attached.
        /// </summary>
        public void Trigger_SelectedItemChanged(object sender, string e)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, e);
            }
        }

        private Texture2D m_Normal;
        private Texture2D m_Highlight;
        private Texture2D m_OpenBox;

        private bool m_OpenBoxIsOpen;
        private Text[] m_Labels;
        private Text m_SelectedLabel;

        private ComboBoxDrop m_ComboDrop;

        public Texture2D Normal
        {
            get { return m_Normal; }
        }

        public Texture2D Highlight
        {
            get { return m_Highlight; }
        }

        /// <summary>
        /// Reads and writes the header label directly; setting it does not raise
        /// SelectedItemChanged.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return m_SelectedLabel.Chars;
            }
            set
            {
                m_SelectedLabel.Chars = value;
            }
        }

        /// <summary>
        /// Only marks the control as using input; no textures, labels or click handler are set up.
        /// </summary>
        public ComboBox()
        {
            m_UsesInput = true;
        }

        /// <summary>
        /// normal and text_buttons must be non-null: the size comes from the normal texture and one
        /// label is made per string. A null highlight or open_box path just skips that texture.
        /// </summary>
        public ComboBox(float x, float y, string normal, string high, string open_box, string[] text_buttons, SpriteFont font)
        {
            m_X = x;
            m_Y = y;
            m_Font = font;
            if (normal != null) m_Normal = InterfaceDevice.LoadTexture(normal);
            if (high != null) m_Highlight = InterfaceDevice.LoadTexture(high);
            if (open_box != null) m_OpenBox = InterfaceDevice.LoadTexture(open_box);
            m_Width = m_Normal.Width;
            m_Height = m_Normal.Height;
            m_Labels = new Text[text_buttons.Length];
            for (int i = 0; i < m_Labels.Length; i++)
            {
                m_Labels[i] = new Text();
                m_Labels[i].ScaleFactor = 0.8f;
                m_Labels[i].Chars = text_buttons[i];
            }
            m_SelectedLabel = new Text();
            m_SelectedLabel.ScaleFactor = 0.8f;
            m_SelectedLabel.Chars = "Selected";
            MouseClick += new MouseEventHandler(ComboBox_MouseClick);

            m_ComboDrop = new ComboBoxDrop();
            m_UsesInput = true;
            // Rebuilds m_Labels from the same strings, replacing the labels made above; their 0.8
            // scale is applied again on each draw in DrawAllText.
            SetTextButtons(text_buttons);
        }

        private void DrawSelectedText()
        {
            // A null or empty selection is not drawn; otherwise it sits 24 right and 20 down from
            // the control's corner.
            if (m_SelectedLabel.Chars != null && m_SelectedLabel.Chars.Length > 0)
            {
                m_SelectedLabel.Position = new Vector3(m_X + 24, m_Y + 20, 0);

                InterfaceDevice.DrawText(m_SelectedLabel, Font, Color.White, Alpha);
            }
        }

        private void DrawAllText()
        {
            for (int i = 0; i < m_Labels.Length; i++)
            {
                if (m_Labels[i].Chars != null && m_Labels[i].Chars.Length > 0)
                {
                    Color col = Color.White;
                    if (i == mSelectedIndex)
                    {
                        col = Color.Yellow;
                    }

                    // Rows are 29 apart below the header: with a 30-high normal texture, row 2 is
                    // at m_Y + 30 + 58 + 7 = m_Y + 95.
                    m_Labels[i].Position = new Vector3(
                        m_X + 20,
                        m_Y + m_Normal.Height + (i * 29) + 7, 0);
                    m_Labels[i].ScaleFactor = 0.8f;
                    InterfaceDevice.DrawText(m_Labels[i], Font, col, Alpha);
                }
            }
        }

        /// <summary>
        /// Discards the previous labels; a null array throws.
        /// </summary>
        public void SetTextButtons(string[] buttons)
        {
            m_Labels = new Text[buttons.Length];
            for (int s = 0; s < buttons.Length; s++)
            {
                m_Labels[s] = new Text();
                m_Labels[s].Chars = buttons[s];
            }
        }

        void ComboBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Each click flips the state, so clicks alternate between opening and closing.
            m_OpenBoxIsOpen = !m_OpenBoxIsOpen;
            if (m_OpenBoxIsOpen)
            {
                InterfaceDevice.ComboBoxOpen = this;
            }
            else
            {
                mCloseNextUpdate = true;
            }

        }
        bool mCloseNextUpdate;
        int mUpdateCounters;

        public override void UpdateContents(BrainTime time)
        {
            base.UpdateContents(time);
        }

        int mSelectedIndex = 0;
        public override void UpdateInput(MouseEventArgs e)
        {
        }

        public override void DrawContents()
        {
            float uvx = 0;
            float uvy = 0;
            float uvw = 1;
            float uvh = 1;
            // The control's Alpha becomes the alpha byte of the tint.
            Color FinalColor = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)Alpha);
            Texture2D ShowTexture = m_Normal;
            // The highlight texture is used while highlighted or highlighting, and only when it
            // was loaded.
            if (this.StateHighlight == ControlStateHighlight.Highlighted || this.StateHighlight == ControlStateHighlight.Highlighting)
            {
                if (m_Highlight != null)
                {
                    ShowTexture = m_Highlight;
                }
            }
            InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(uvx, uvy), new Vector2(uvx + uvw, uvy), new Vector2(uvx, uvy + uvh), new Vector2(uvx + uvw, uvy + uvh), FinalColor, FinalColor, FinalColor, FinalColor, ShowTexture, AlphaBlendEnable, SourceBlend, DestinationBlend);
            if (m_OpenBoxIsOpen)
            {
                // The panel is inset 12 from the left, 90% of the control's width and 31 per item
                // high, so 4 items give 124.
                m_ComboDrop.Draw(m_X + 12, m_Y + Height, m_Width * 0.9f, m_Labels.Length * (31));
            }
            // Calls run header, panel, selected label, then item labels, so the list text is
            // issued after the panel it sits on.
            DrawSelectedText();
            if (m_OpenBoxIsOpen)
            {
                DrawAllText();
            }
        }
    }
}
