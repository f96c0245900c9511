/*
 * A text-entry control that hands the typing to a SpeechWriter. Gaining focus starts writing
 * unless the box is read-only. Each UpdateContents copies the typed text into Text while writing
 * is on. Losing focus stops writing and keeps the final text. DrawContents draws the background
 * texture and then the text. In password mode it swaps in asterisks only for the length of the
 * draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class Textbox : Control
    {
        public const float MaxCursorFlashTime = 0.6f;


        public TextBoxNewTextDelegate TextBoxNewTextDelegate;

        protected bool m_ClearText;
        protected bool m_Multiline;
        protected bool m_Password;
        protected bool m_ReadOnly;
        protected bool m_LoseFocusOnEnter;
        
        public bool ClearText
        {
            get { return m_ClearText; }
            set { m_ClearText = value; }
        }

        public bool Multiline
        {
            get
            {
                return m_Multiline;
            }
            set
            {
                m_Multiline = value;
            }
        }

        public bool Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                m_ReadOnly = value;
            }
        }

        public bool LoseFocusOnEnter
        {
            get
            {
                return m_LoseFocusOnEnter;
            }
            set
            {
                m_LoseFocusOnEnter = value;
            }
        }

        private float m_CursorFlashTimer = 0f;
        private bool m_Flash = false;



        public Texture2D NormalTexture;
        public GradientColor Gradient;

        protected Vector2 m_InnerTextOffsets;
        public Vector2 InnerTextOffsets
        {
  
            get { return m_InnerTextOffsets; }
            set { m_InnerTextOffsets = value; }
        }


        public bool UsesBlinkCursor
        {
            set { m_SpeechWriter.UsesBlinkCursor = value; }
        }

        public int MaxChars
        {
            set { m_SpeechWriter.MaxChars = value; }
        }
        public int MaxWidth
        {
            set { m_SpeechWriter.MaxWidth = value; }
        }

        SpeechWriter m_SpeechWriter;

        /// <summary>
        /// Takes its size from the texture, so texture must name one. The focus handlers are
        /// attached before the writer exists, but they only run on later focus changes.
        /// </summary>
        public Textbox(float x, float y, string texture)
        {
            m_X = x;
            m_Y = y;
            this.m_Text = new Text();
            this.m_ReceivesFocus = true;
            if (texture != null)
            {
                NormalTexture = InterfaceDevice.LoadTexture(texture);
            }

            m_Width = NormalTexture.Width;
            m_Height = NormalTexture.Height;

            this.eventGainFocus += new EventHandler(Textbox_eventGainFocus);
            this.eventLostFocus += new EventHandler(Textbox_eventLostFocus);
            m_SpeechWriter = new SpeechWriter();

            m_UsesInput = true;
        }

        /// <summary>
        /// Reads SpeechWritten after EndWriting, so what was typed becomes the box's text.
        /// </summary>
        void Textbox_eventLostFocus(object sender, EventArgs e)
        {
            if (m_SpeechWriter.WritingSpeech)
            {
                m_SpeechWriter.EndWriting();
                m_Text.Chars = m_SpeechWriter.SpeechWritten;
            }
        }

        /// <summary>
        /// Takes an explicit size, so a null texture is allowed here and no background is drawn.
        /// </summary>
        public Textbox(float x, float y, float z, float width, float height, string texture)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
            this.m_Text = new Text();
            this.m_ReceivesFocus = true;
            if (texture != null)
            {
                NormalTexture = InterfaceDevice.LoadTexture(texture);
            }

            this.eventGainFocus += new EventHandler(Textbox_eventGainFocus);
            this.eventLostFocus += new EventHandler(Textbox_eventLostFocus);

            m_SpeechWriter = new SpeechWriter();
            m_UsesInput = true;
        }

        /// <summary>
        /// Ends any writing in progress first, so BeginWriting always starts fresh. ClearText
        /// decides whether editing starts from an empty string or from the current text.
        /// </summary>
        void Textbox_eventGainFocus(object sender, EventArgs e)
        {
                   
            if (m_SpeechWriter.WritingSpeech)
            {
                m_SpeechWriter.EndWriting();
            }
            // A read-only box takes focus but starts no writing.
            if (m_ReadOnly)
                return;
            m_SpeechWriter.BeginWriting(m_Font);
            if (m_ClearText)
            {
                m_SpeechWriter.SpeechWritten = "";
            } else
            {
                m_SpeechWriter.SpeechWritten = m_Text.Chars;
            }
        }

        /// <summary>
        /// Writing must end before the text is cleared. Otherwise the next UpdateContents would
        /// copy the writer's text back over the empty string.
        /// </summary>
        public void StopAndClearText()
        {
            if (m_SpeechWriter.WritingSpeech)
            {
                m_SpeechWriter.EndWriting();
            }
            m_Text.Chars = "";
        }


        /// <summary>
        /// The writer updates every frame, but Text follows it only while writing. After writing
        /// ends, Text keeps its last value.
        /// </summary>
        public override void UpdateContents(BrainTime time)
        {
            m_SpeechWriter.Update(time);
            if (m_SpeechWriter.WritingSpeech)
            {
                m_Text.Chars = m_SpeechWriter.SpeechWritten;
            }
        }

        public override void DrawContents()
        {
            float uv1_x = 0.0f;
            float uv1_y = 0.0f;

            float uv2_x = 1.0f;
            float uv2_y = 1.0f;
            Color cc = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)Alpha);
            if (NormalTexture != null)
            {
                InterfaceDevice.DrawRectangle(X, Y, Width, Height, new Vector2(uv1_x, uv1_y), new Vector2(uv1_x + uv2_x, uv1_y),
                                        new Vector2(uv1_x, uv1_y + uv2_y), new Vector2(uv1_x + uv2_x, uv1_y + uv2_y), cc, cc, cc, cc, NormalTexture,
                                        AlphaBlendEnable, SourceBlend, DestinationBlend);
            }

			string old_chars = "";

            old_chars = Text.Chars;
            if ((Text.Chars != null) && ( Text.Chars.Length > 0 ) && m_Password )
            {

                string new_pw = "";
                // Masks keep the same length as the text. With the blink cursor on, the last
                // character becomes "_": for example, "abc" draws as "**_" with the cursor on and
                // "***" with it off.
                if (m_SpeechWriter.m_BlinkCursorOn)
                {
                    for (int i = 0; i < Text.Chars.Length - 1; i++)
                    {
                        new_pw = new_pw + "*";
                    }
                    new_pw = new_pw + "_";
                }
                else
                {
                    for (int i = 0; i < Text.Chars.Length; i++)
                    {
                        new_pw = new_pw + "*";
                    }

                }
                m_Text.Chars = new_pw;
			}
            // Empty or null text draws nothing.
            if ((this.Text.Chars != null) && ( this.Text.Chars.Length > 0 ) )
            {
                this.Text.Position = new Vector3(X + m_InnerTextOffsets.X, Y + m_InnerTextOffsets.Y, 0.0f);

                InterfaceDevice.DrawText(this.Text, this.Font, m_Color, Alpha);
            }
            // Restores the real text, so Text.Chars never keeps the asterisks after drawing.
            this.Text.Chars = old_chars;
        }
    }
}
