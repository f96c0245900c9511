// Stand-in for XNA Game Studio 3.1: content (the built-in readers of Texture2D, Texture3D, Effect and SpriteFont).
// Each reads the stand-in layout stated above it; ContentWriters.cs writes the same layouts (but Texture3D's).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    internal static class GraphicsContent
    {
        internal static GraphicsDevice Device(ContentReader input)
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            if (service == null || service.GraphicsDevice == null)
                throw new ContentLoadException("No graphics device service to load " + input.AssetName + ".");
            return service.GraphicsDevice;
        }

        /// <summary>
        /// Reads levelCount levels of (int32 byte count, bytes) into the texture, keeping level 0. Color
        /// texels are R, G, B, A in the file and B, G, R, A (XNA's Color) in the texture.
        /// </summary>
        internal static void ReadLevels(ContentReader input, Texture texture, int levelCount)
        {
            for (int level = 0; level < levelCount; level++)
            {
                byte[] data = input.ReadBytes(input.ReadInt32());
                if (level != 0)
                    continue;
                if (texture.Format == SurfaceFormat.Color)
                    for (int i = 0; i + 3 < data.Length; i += 4)
                    {
                        byte r = data[i];
                        data[i] = data[i + 2];
                        data[i + 2] = r;
                    }
                texture.SetData(data);
            }
        }
    }

    // Texture2D: int32 surface format, int32 width, int32 height, int32 level count, then for each level
    // int32 byte count and its bytes (width * height texels; SurfaceFormat.Color texels are 4 bytes R, G, B, A).
    // Only level 0 is kept.
    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
        protected internal override Texture2D Read(ContentReader input, Texture2D existingInstance)
        {
            SurfaceFormat format = (SurfaceFormat)input.ReadInt32();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            int levelCount = input.ReadInt32();
            Texture2D texture = new Texture2D(GraphicsContent.Device(input), width, height, levelCount, TextureUsage.None, format);
            GraphicsContent.ReadLevels(input, texture, levelCount);
            return texture;
        }
    }

    // Texture3D: int32 surface format, int32 width, int32 height, int32 depth, int32 level count, then for
    // each level int32 byte count and its bytes (width * height * depth texels, Color ones R, G, B, A).
    // Only level 0 is kept.
    public class Texture3DReader : ContentTypeReader<Texture3D>
    {
        protected internal override Texture3D Read(ContentReader input, Texture3D existingInstance)
        {
            SurfaceFormat format = (SurfaceFormat)input.ReadInt32();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            int depth = input.ReadInt32();
            int levelCount = input.ReadInt32();
            Texture3D texture = new Texture3D(GraphicsContent.Device(input), width, height, depth, levelCount, TextureUsage.None, format);
            GraphicsContent.ReadLevels(input, texture, levelCount);
            return texture;
        }
    }

    // Effect: int32 parameter count, then per parameter string name and int32 element count (0 when not an
    // array); int32 technique count, then per technique string name and int32 pass count.
    // (Strings as BinaryWriter writes them: 7-bit encoded length, UTF-8 bytes.)
    public class EffectReader : ContentTypeReader<Effect>
    {
        protected internal override Effect Read(ContentReader input, Effect existingInstance)
        {
            int parameterCount = input.ReadInt32();
            string[] names = new string[parameterCount];
            int[] elements = new int[parameterCount];
            for (int i = 0; i < parameterCount; i++)
            {
                names[i] = input.ReadString();
                elements[i] = input.ReadInt32();
            }
            int techniqueCount = input.ReadInt32();
            string[] techniqueNames = new string[techniqueCount];
            int[] passCounts = new int[techniqueCount];
            for (int i = 0; i < techniqueCount; i++)
            {
                techniqueNames[i] = input.ReadString();
                passCounts[i] = input.ReadInt32();
            }
            return new Effect(GraphicsContent.Device(input), names, elements, techniqueNames, passCounts);
        }
    }

    // SpriteFont: int32 line spacing, float32 spacing, bool has default character, [char default character],
    // int32 character count, then per character char and float32 width.
    // (Chars as BinaryWriter writes them: UTF-8.)
    public class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected internal override SpriteFont Read(ContentReader input, SpriteFont existingInstance)
        {
            int lineSpacing = input.ReadInt32();
            float spacing = input.ReadSingle();
            char? defaultCharacter = null;
            if (input.ReadBoolean())
                defaultCharacter = input.ReadChar();
            int count = input.ReadInt32();
            Dictionary<char, float> widths = new Dictionary<char, float>();
            for (int i = 0; i < count; i++)
            {
                char c = input.ReadChar();
                widths[c] = input.ReadSingle();
            }
            return new SpriteFont(lineSpacing, spacing, defaultCharacter, widths);
        }
    }
}
