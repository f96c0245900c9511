// Stand-in for XNA Game Studio 3.1: graphics (Texture, Texture2D, Texture3D, ResolveTexture2D).
// A texture keeps the bytes of its top level given to SetData and gives them back from GetData.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
        readonly SurfaceFormat m_Format;
        internal readonly byte[] m_Data;

        /// <summary>
        /// levelCount is ignored and only the top level is stored, so a 64 by 64 Color texture
        /// holds 16384 bytes, while XNA also keeps storage for each mipmap level.
        /// </summary>
        internal Texture(GraphicsDevice graphicsDevice, int levelCount, SurfaceFormat format, int texelCount)
            : base(graphicsDevice)
        {
            m_Format = format;
            m_Data = new byte[texelCount * BytesPerTexel(format)];
        }

        public SurfaceFormat Format { get { return m_Format; } }

        internal static int BytesPerTexel(SurfaceFormat format)
        {
            switch (format)
            {
                case SurfaceFormat.HalfSingle: return 2;
                case SurfaceFormat.Vector2: return 8;
                case SurfaceFormat.Vector4: return 16;
                // Every other format, compressed ones included, counts as 4 bytes per texel here,
                // while XNA sizes each format by its own texel or block size.
                default: return 4;
            }
        }

        /// <summary>As in XNA, the data must cover the whole top level.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            CheckSize(data);
            ResourceData.Write(m_Data, data);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            CheckSize(data);
            ResourceData.Read(m_Data, data);
        }

        void CheckSize<T>(T[] data) where T : struct
        {
            if (data != null && ResourceData.ByteCount(data) != m_Data.Length)
                throw new ArgumentException("The size of the data passed in is too large or too small for this resource.", "data");
        }
    }

    public class Texture2D : Texture
    {
        readonly int m_Width, m_Height;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : base(graphicsDevice, numberLevels, format, width * height)
        {
            m_Width = width;
            m_Height = height;
        }

        public int Width { get { return m_Width; } }
        public int Height { get { return m_Height; } }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }

    public class Texture3D : Texture
    {
        public Texture3D(GraphicsDevice graphicsDevice, int width, int height, int depth, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : base(graphicsDevice, numberLevels, format, width * height * depth)
        {
        }
    }
}
