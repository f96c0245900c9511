// Stand-in for XNA Game Studio 3.1: graphics (SpriteFont).
// A font is its line spacing, spacing, default character and characters with their widths;
// MeasureString measures over those (widest line, lines * LineSpacing).
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        readonly Dictionary<char, float> m_Widths;

        internal SpriteFont(int lineSpacing, float spacing, char? defaultCharacter, Dictionary<char, float> widths)
        {
            LineSpacing = lineSpacing;
            Spacing = spacing;
            DefaultCharacter = defaultCharacter;
            m_Widths = widths;
        }

        public int LineSpacing { get; set; }
        public float Spacing { get; set; }
        public char? DefaultCharacter { get; set; }

        public Vector2 MeasureString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            return Measure(text);
        }

        public Vector2 MeasureString(StringBuilder text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            return Measure(text.ToString());
        }

        /// <summary>
        /// Width: the widest line, its characters' widths plus Spacing between them; height: the
        /// number of lines times LineSpacing. A character the font lacks is measured as the default
        /// character; with none, it is an ArgumentException, as in XNA.
        /// </summary>
        internal Vector2 Measure(string text)
        {
            if (text.Length == 0)
                return Vector2.Zero;
            float widest = 0, width = 0;
            int lines = 1;
            bool lineStart = true;
            foreach (char c in text)
            {
                if (c == '\r')
                    continue;
                if (c == '\n')
                {
                    lines++;
                    width = 0;
                    lineStart = true;
                    continue;
                }
                if (!lineStart)
                    width += Spacing;
                width += CharacterWidth(c);
                lineStart = false;
                widest = Math.Max(widest, width);
            }
            return new Vector2(widest, lines * LineSpacing);
        }

        float CharacterWidth(char c)
        {
            float width;
            if (m_Widths.TryGetValue(c, out width))
                return width;
            if (DefaultCharacter.HasValue && m_Widths.TryGetValue(DefaultCharacter.Value, out width))
                return width;
            throw new ArgumentException("The character '" + c + "' (0x" + ((int)c).ToString("x4") + ") is not in this font.", "text");
        }
    }
}
