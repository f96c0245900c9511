/*
 * Measures text for a bitmap font whose texture is a 16 by 16 grid of character cells. The
 * constructor reads one 16-bit width for each character code from 0 to 255 from a separate binary
 * file. It turns these widths and the shared cell height from screen units into virtual units
 * through InterfaceDevice. The measuring methods multiply those values by the caller's scale and
 * ConstantScale.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace BrainEngine.Interface
{
	public class Font
	{

        public float[] m_CharWidths = new float[256];
        public float[] m_CharHeights = new float[256];
        public float[] m_CharWidthsNonTransformed = new float[256];
        public float[] m_CharHeightsNonTransformed = new float[256];
		public int m_LetterCellWidth;
		public int m_LetterCellHeight;
		public int m_CharsPerRow = 16;
		public int m_CharsPerColumn = 16;
        public float ConstantScale = 0.33f;
		public float m_TexCoordCellWidth;
		public float m_TexCoordCellHeight;
		public Texture2D m_FontTexture;


		public Font( string font_bitmap, string font_data )
		{
			m_FontTexture = InterfaceDevice.LoadTexture( font_bitmap );
			// Opened straight from the file system, not through the content archives.
			FileStream file = new FileStream( font_data.Replace('\\', Path.DirectorySeparatorChar), FileMode.Open, FileAccess.Read );
			BinaryReader reader = new BinaryReader( file );
			for ( int ascii = 0; ascii < 256; ++ascii )
			{
				short size = reader.ReadInt16();
                m_CharWidths[ascii] = size;
                m_CharWidthsNonTransformed[ascii] = m_CharWidths[ascii];
                Vector2 virtual_width = InterfaceDevice.ConvertScreenToVirtual(m_CharWidths[ascii], 0f);
                m_CharWidths[ascii] = virtual_width.X;
			}
			reader.Close();
			file.Close();
			// Integer division: a texture 512 pixels wide gives 32-pixel cells, and 32/512 =
			// 0.0625 of the width per cell in texture coordinates.
			m_LetterCellWidth = m_FontTexture.Width / m_CharsPerRow;
			m_LetterCellHeight = m_FontTexture.Height / m_CharsPerColumn;
			m_TexCoordCellWidth = (float)m_LetterCellWidth / (float)m_FontTexture.Width;
			m_TexCoordCellHeight = (float)m_LetterCellHeight / (float)m_FontTexture.Height;

            // Every character gets the cell height, which is why the measuring methods read only
            // index 0.
            for (int i = 0; i < m_CharHeights.Length; i++)
            {
                m_CharHeights[i] = m_LetterCellHeight;
                m_CharHeightsNonTransformed[i] = m_CharHeights[i];
                Vector2 virtual_height = InterfaceDevice.ConvertScreenToVirtual(0f, m_CharHeights[i]);
                m_CharHeights[i] = virtual_height.Y;
            }
		}

		/// <summary>
		/// Returns the widest line. With virtual widths a=10 and b=20 at scale 1, "ab\nb" gives
		/// max(30×0.33, 20×0.33) = 9.9. Characters at 256 or above index past the arrays and throw.
		/// </summary>
		public float GetTextLength( string text, float scale_factor )
		{
			if ( text.Length == 0 ) return 0f;
			float length = 0f;
			float max_length = 0f;
			for ( int i = 0; i < text.Length; ++i )
			{
                float width = m_CharWidths[(int)text[i]] * scale_factor * ConstantScale;
				if ( text[i] == '\n' )
				{
					if ( length > max_length )
						max_length = length;
					length = 0f;
				} else
				{
					length += width;
				}
			}
			if ( length > max_length )
				max_length = length;
			return max_length;
		}

		/// <summary>
		/// Counts one line, plus one for each newline or NUL: "a\nb" at scale 1 with a virtual cell
		/// height of 48 gives 2 × 48 × 0.33 = 31.68.
		/// </summary>
		public float GetTextHeight( string text, float scale_factor )
		{
			if ( text.Length == 0 ) return 0f;
			float height = m_CharHeights[0] * scale_factor * ConstantScale;
			for ( int i = 0; i < text.Length; ++i )
			{
				if ( text[i] == '\n' || text[i] == 0 )
				{
                    height += m_CharHeights[0] * scale_factor * ConstantScale;
				}
			}
			return height;
		}

		/// <summary>
		/// When FitToRectEnabled is set, also counts wrapped lines. Once the running width plus the
		/// current character's width reaches FitToRect.X, it adds a line and restarts the width.
		/// </summary>
		public float GetTextHeight( Text text )
		{
			if ( text.Chars.Length == 0 ) return 0f;
            float height = m_CharHeights[0] * text.ScaleFactor * ConstantScale;
			float length = 0f;
			for ( int i = 0; i < text.Chars.Length; ++i )
			{
                float width = m_CharWidths[(int)text.Chars[i]] * text.ScaleFactor * ConstantScale;
                float char_height = m_CharHeights[0] * text.ScaleFactor * ConstantScale;
				length += width;
				if ( text.Chars[i] == '\n' || text.Chars[i] == 0 )
				{
					height += char_height;
					length = 0f;
				}
				if ( text.FitToRectEnabled )
				{
					if ( length + width >= text.FitToRect.X )
					{
						height += char_height;
						length = 0f;
					}
				}
			}
			return height;
		}
	}

}
