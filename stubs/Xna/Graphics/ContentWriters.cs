// Stand-in for XNA Game Studio 3.1: content pipeline (writers of the Texture2D, Effect and SpriteFont
// bodies, in the stand-in layouts their readers state in ContentReaders.cs).
// Use with ContentWriter.WriteXnb / WriteObject, naming the reader by the ReaderName constant.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public static class Texture2DWriter
    {
        public const string ReaderName = "Microsoft.Xna.Framework.Content.Texture2DReader";

        /// <summary>One level: data is width * height texels of the format (4 bytes R, G, B, A for Color).</summary>
        public static void Write(ContentWriter output, SurfaceFormat format, int width, int height, byte[] data)
        {
            output.Write((int)format);
            output.Write(width);
            output.Write(height);
            output.Write(1);
            output.Write(data.Length);
            output.Write(data);
        }
    }

    public static class EffectWriter
    {
        public const string ReaderName = "Microsoft.Xna.Framework.Content.EffectReader";

        /// <summary>
        /// parameters: name and element count (0 when not an array); techniques: name and pass count.
        /// </summary>
        public static void Write(ContentWriter output, IList<KeyValuePair<string, int>> parameters,
            IList<KeyValuePair<string, int>> techniques)
        {
            output.Write(parameters.Count);
            foreach (KeyValuePair<string, int> parameter in parameters)
            {
                output.Write(parameter.Key);
                output.Write(parameter.Value);
            }
            output.Write(techniques.Count);
            foreach (KeyValuePair<string, int> technique in techniques)
            {
                output.Write(technique.Key);
                output.Write(technique.Value);
            }
        }
    }

    public static class SpriteFontWriter
    {
        public const string ReaderName = "Microsoft.Xna.Framework.Content.SpriteFontReader";

        public static void Write(ContentWriter output, int lineSpacing, float spacing, char? defaultCharacter,
            IDictionary<char, float> widths)
        {
            output.Write(lineSpacing);
            output.Write(spacing);
            output.Write(defaultCharacter.HasValue);
            if (defaultCharacter.HasValue)
                output.Write(defaultCharacter.Value);
            output.Write(widths.Count);
            foreach (KeyValuePair<char, float> width in widths)
            {
                output.Write(width.Key);
                output.Write(width.Value);
            }
        }
    }
}
