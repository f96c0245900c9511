using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace BrainEngine.Interface
{
    /// <summary>
    /// Text class with alignment, scaling and word wrapping of strings,
    /// specially suited for menu systems. Uses StringBuilder for optimal
    /// performance.
    /// </summary>
    public class Text
    {
        #region Fields

        // the string of chars
        private string m_Chars;

        // String builder for optimized string building
        private StringBuilder mTextBuild;

        private TextHorizontalAlignment m_HAlignment;

        private TextVerticalAlignment m_VAlignment;

        // scale factor
        private float m_ScaleFactor = 1.0f;

        // space between chars
        private float m_SpaceBetweenChars;

        // disable of fit to rect functionality
        private bool m_FitToRectEnabled;

        // rect it can fit to
        private Vector2 m_FitToRect;

        private Vector3 m_Position;

        #endregion

        #region Debugging Functions

        [ConditionalAttribute("DEBUG")]
        public void CheckStringIntergiry(ref string value)
        {
            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] != '\n')
                    {
                        if (value[i] < ' ' || value[i] > '~')
                        {
                            value = value.Remove(i, 1);
                            value = value.Insert(i, @" ");
                        }
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Chars to draw
        /// </summary>
        public string Chars
        {
            get { return m_Chars; }
            set
            {
                m_Chars = value;
#if DEBUG
                CheckStringIntergiry(ref m_Chars);
#endif
            }
        }

        /// <summary>
        /// Clears the text builder if its length is not zero
        /// </summary>
        public void ClearTextBuild()
        {
            if (mTextBuild.Length > 0)
            {
                mTextBuild.Remove(0, mTextBuild.Length);
            }
        }

        /// <summary>
        /// Array of chars to draw. Use of text builder for heavily
        /// used data such as GUI-Text is heavily recommended and
        /// can increase performance for frequently changing Text.
        /// </summary>
        public StringBuilder TextBuild
        {
            get { return mTextBuild; }
            set
            {
                mTextBuild = value;
            }
        }
        /// <summary>
        /// Horizontal alignment
        /// </summary>
        public TextHorizontalAlignment HAlignment
        {
            get { return m_HAlignment; }
            set { m_HAlignment = value; }
        }

        /// <summary>
        /// Vertical alignment
        /// </summary>
        public TextVerticalAlignment VAlignment
        {
            get { return m_VAlignment; }
            set { m_VAlignment = value; }
        }

        /// <summary>
        /// Scale factor (alter this to make Text smaller or bigger)
        /// </summary>
        public float ScaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        /// <summary>
        /// Space between chars
        /// </summary>
        public float SpaceBetweenChars
        {
            get { return m_SpaceBetweenChars; }
            set { m_SpaceBetweenChars = value; }
        }

        /// <summary>
        /// Controls whether font fit to rect function is enabled
        /// </summary>
        public bool FitToRectEnabled
        {
            get { return m_FitToRectEnabled; }
            set { m_FitToRectEnabled = value; }
        }

        /// <summary>
        /// Rectangle for fit to rect function.
        /// </summary>
        public Vector2 FitToRect
        {
            get { return m_FitToRect; }
            set { m_FitToRect = value; }
        }

        /// <summary>
        /// FitToRect Y
        /// </summary>
        public float FitToRectY
        {
            get { return m_FitToRect.Y; }
            set { m_FitToRect.Y = value; }
        }

        /// <summary>
        /// Position
        /// </summary>
        public Vector3 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs empty text
        /// </summary>
        public Text()
        {
        }

        /// <summary>
        /// Constructs string without string builder
        /// </summary>
        /// <param name="chars">String to draw</param>
        public Text(string chars)
        {
            m_Chars = chars;

#if DEBUG
            CheckStringIntergiry(ref m_Chars);
#endif
        }

        /// <summary>
        /// Constructs String using string builders of a initial capacity.
        /// Use this over the above constructor for very frequently updated 
        /// Text.
        /// </summary>
        /// <param name="capacity">Initial capacity of the string builder</param>
        public Text(int capacity)
        {
            mTextBuild = new StringBuilder(capacity);
        }

        #endregion

        #region Text Functions
        /// <summary>
        /// Checks whether char is a word seperator
        /// </summary>
        /// <param name="character">Char to check</param>
        /// <returns>True if it's a word seperator otherwise false</returns>
        static private bool IsWordSeperator(char character)
        {
            if (character == ' ')
                return true;

            if (character == '.')
                return true;

            if (character == '\n')
                return true;

            return false;
        }
        #endregion

        #region Format text and string functions

        // helper variable to connect words in a sentence
        static private StringBuilder mFormatTextBuilderHelper = new StringBuilder(10000);

        // helper variable to hold the current word
        static private StringBuilder mFormatTextWordHelper = new StringBuilder(500);

        // string builder for text builder helper function
        private static StringBuilder mTextBuilderHelper = new StringBuilder(10000);

        public static string FormatText(Text text, SpriteFont font, float? maxwidth, float? maxheight)
        {
            mFormatTextBuilderHelper.Remove(0, mFormatTextBuilderHelper.Length);
            mFormatTextWordHelper.Remove(0, mFormatTextWordHelper.Length);

            float size = 0;
            float word_size = 0;

            for (int i = 0; i < text.Chars.Length; i++)
            {
                if (IsWordSeperator(text.Chars[i]))
                {
                    mFormatTextWordHelper.Append(text.Chars[i]);
                    word_size = GetTextLength(null, mFormatTextWordHelper, text.ScaleFactor, font).X;

                    // A word that would overflow the line starts the next one.
                    if (maxwidth.HasValue && size > 0 && size + word_size >= maxwidth.Value)
                    {
                        mFormatTextBuilderHelper.Append("\n");
                        size = 0;
                    }
                    size = text.Chars[i] == '\n' ? 0 : size + word_size;

                    for (int j = 0; j < mFormatTextWordHelper.Length; j++)
                    {
                        mFormatTextBuilderHelper.Append(mFormatTextWordHelper[j]);
                    }
                    mFormatTextWordHelper.Remove(0, mFormatTextWordHelper.Length);
                }
                else
                {
                    mFormatTextWordHelper.Append(text.Chars[i]);
                }
            }

            if (maxwidth.HasValue && size > 0 && mFormatTextWordHelper.Length > 0 && size + GetTextLength(null, mFormatTextWordHelper, text.ScaleFactor, font).X >= maxwidth.Value)
                mFormatTextBuilderHelper.Append("\n");
            for (int j = 0; j < mFormatTextWordHelper.Length; j++)
            {
                mFormatTextBuilderHelper.Append(mFormatTextWordHelper[j]);
            }

            return mFormatTextBuilderHelper.ToString();
        }
        #endregion
        public static Vector2 GetTextLength(string text, StringBuilder builder, float scale, SpriteFont font)
        {
            Vector2 value = Vector2.Zero;
            if (builder != null)
            {
                value = font.MeasureString(builder);
            }
            else
            {
                value = font.MeasureString(text);
            }
            value = new Vector2(value.X * scale, value.Y * scale);

            value = Vector2.Transform(value, InterfaceDevice.ScaleMatrix);
            value = InterfaceDevice.ConvertScreenToVirtual(value.X, value.Y);

            return value;
        }

        // calculates the size of the string that is written into the StringBuilder
        public Vector2 GetTextLength(SpriteFont font)
        {
            Vector2 value = Vector2.Zero;
            if (mTextBuild != null)
            {
                value = font.MeasureString(mTextBuild);
            }
            else
            {
                value = font.MeasureString(m_Chars);
            }
            value = new Vector2(value.X*m_ScaleFactor, value.Y*m_ScaleFactor); 

            value = Vector2.Transform(value, InterfaceDevice.ScaleMatrix);
            value = InterfaceDevice.ConvertScreenToVirtual(value.X, value.Y);

            return value;
        }

        private static int CountLines(StringBuilder text)
        {
            int result = 1;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                    result++;
            }

            return result;
        }

        private static int CountLines(String text)
        {
            int result = 1;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                    result++;
            }

            return result;
        }

        public static void DrawText(SpriteBatch batch, SpriteFont font, Color color, StringBuilder chars, TextHorizontalAlignment halign, TextVerticalAlignment valign, Vector2 position, float scalefactor)
        {
            int lines = CountLines(chars);
            int cur_chr = 0;

            Rectangle r = new Rectangle((int)position.X, (int)position.Y, 1600, 1200);

            for (int i = 0; i < lines; i++)
            {
                if (mTextBuilderHelper.Length > 0)
                    mTextBuilderHelper.Remove(0, mTextBuilderHelper.Length);

                int x = 0;
                int y = 0;

                for (int k = cur_chr; k < chars.Length; k++)
                {
                    if (chars[k] == '\n')
                    {
                        cur_chr = k + 1;
                        break;
                    }
                    else
                        mTextBuilderHelper.Append(chars[k]);
                }

                switch (halign)
                {
                    case TextHorizontalAlignment.Left:
                        x = r.X;
                        y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                        break;
                    case TextHorizontalAlignment.Center:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            sizetext.X *= scalefactor;
                            sizetext.Y *= scalefactor;
                            x = (int)(r.X - sizetext.X / 2);
                            y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                            break;
                        }
                    case TextHorizontalAlignment.Right:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            sizetext.X *= scalefactor;
                            sizetext.Y *= scalefactor;
                            x = r.X - (int)sizetext.X;
                            y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                            break;
                        }
                }

                switch (valign)
                {
                    case TextVerticalAlignment.Center:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            y = (int)(r.Y - sizetext.Y * scalefactor / 2 + (i - (lines - 1) / 2f) * font.LineSpacing * scalefactor);
                            break;
                        }
                    case TextVerticalAlignment.Bottom:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            y = (int)(r.Bottom - (lines - i) * font.LineSpacing * scalefactor);
                            break;
                        }
                }

                batch.DrawString(font, mTextBuilderHelper, new Vector2((float)x, (float)y), color, 0, Vector2.Zero, scalefactor, SpriteEffects.None, 0.5f);
            }
        }

        public static void DrawText(SpriteBatch batch, SpriteFont font, Color color, string chars, TextHorizontalAlignment halign, TextVerticalAlignment valign, Vector2 position, float scalefactor)
        {
            int lines = CountLines(chars);
            int cur_chr = 0;

            Rectangle r = new Rectangle((int)position.X, (int)position.Y, 1600, 1200);

            for (int i = 0; i < lines; i++)
            {
                if (mTextBuilderHelper.Length > 0)
                    mTextBuilderHelper.Remove(0, mTextBuilderHelper.Length);

                int x = 0;
                int y = 0;

                for (int k = cur_chr; k < chars.Length; k++)
                {
                    if (chars[k] == '\n')
                    {
                        cur_chr = k + 1;
                        break;
                    }
                    else
                        mTextBuilderHelper.Append(chars[k]);
                }

                switch (halign)
                {
                    case TextHorizontalAlignment.Left:
                        x = r.X;
                        y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                        break;
                    case TextHorizontalAlignment.Center:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            sizetext.X *= scalefactor;
                            sizetext.Y *= scalefactor;
                            x = (int)(r.X - sizetext.X / 2);
                            y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                            break;
                        }
                    case TextHorizontalAlignment.Right:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            sizetext.X *= scalefactor;
                            sizetext.Y *= scalefactor;
                            x = r.X - (int)sizetext.X;
                            y = r.Y + (int)(i * font.LineSpacing * scalefactor);
                            break;
                        }
                }

                switch (valign)
                {
                    case TextVerticalAlignment.Center:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            y = (int)(r.Y - sizetext.Y * scalefactor / 2 + (i - (lines - 1) / 2f) * font.LineSpacing * scalefactor);
                            break;
                        }
                    case TextVerticalAlignment.Bottom:
                        {
                            Vector2 sizetext = font.MeasureString(mTextBuilderHelper);
                            y = (int)(r.Bottom - (lines - i) * font.LineSpacing * scalefactor);
                            break;
                        }
                }

                batch.DrawString(font, mTextBuilderHelper, new Vector2((float)x, (float)y), color, 0, Vector2.Zero, scalefactor, SpriteEffects.None, 0.5f);
            }
        }
    }
}
