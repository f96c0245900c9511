// Stand-in for XNA Game Studio 3.1: graphics (RenderTarget, RenderTarget2D, DepthStencilBuffer).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class RenderTarget : GraphicsResource
    {
        readonly int m_Width, m_Height;

        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice)
        {
            m_Width = width;
            m_Height = height;
        }

        public int Width { get { return m_Width; } }
        public int Height { get { return m_Height; } }
    }

    public class RenderTarget2D : RenderTarget
    {
        readonly Texture2D m_Texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0)
        {
        }

        /// <summary>
        /// multiSampleType and multiSampleQuality are ignored here.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice, width, height)
        {
            m_Texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
        }

        /// <summary>The texture holding what was drawn into the target (the same object each time).</summary>
        public Texture2D GetTexture()
        {
            return m_Texture;
        }
    }

    public class DepthStencilBuffer : GraphicsResource
    {
        /// <summary>
        /// width, height and format are ignored here; XNA keeps them as Width, Height and Format.
        /// </summary>
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
            : base(graphicsDevice)
        {
        }
    }
}
