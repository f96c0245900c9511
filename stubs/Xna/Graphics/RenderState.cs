// Stand-in for XNA Game Studio 3.1: graphics (RenderState, SamplerState(s), TextureCollection, VertexStream(s)).
// Each keeps what is set on it and returns it when read; defaults are Direct3D 9's.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; } = CompareFunction.Always;
        public bool AlphaTestEnable { get; set; }
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public bool DepthBufferEnable { get; set; } = true;
        public bool DepthBufferWriteEnable { get; set; } = true;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public FillMode FillMode { get; set; } = FillMode.Solid;
        public int ReferenceAlpha { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
    }

    public sealed class SamplerState
    {
        public TextureAddressMode AddressU { get; set; } = TextureAddressMode.Wrap;
        public TextureAddressMode AddressV { get; set; } = TextureAddressMode.Wrap;
        public TextureAddressMode AddressW { get; set; } = TextureAddressMode.Wrap;
        public TextureFilter MagFilter { get; set; } = TextureFilter.Point;
        public TextureFilter MinFilter { get; set; } = TextureFilter.Point;
        public TextureFilter MipFilter { get; set; } = TextureFilter.None;
        public int MaxMipLevel { get; set; }
        public float MipMapLevelOfDetailBias { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] m_States;

        internal SamplerStateCollection(int count)
        {
            m_States = new SamplerState[count];
            for (int i = 0; i < count; i++)
                m_States[i] = new SamplerState();
        }

        public SamplerState this[int index] { get { return m_States[index]; } }
    }

    public sealed class TextureCollection
    {
        readonly Texture[] m_Textures;

        internal TextureCollection(int count)
        {
            m_Textures = new Texture[count];
        }

        public Texture this[int index]
        {
            get { return m_Textures[index]; }
            set { m_Textures[index] = value; }
        }
    }

    public sealed class VertexStream
    {
        /// <summary>
        /// This stream keeps only the buffer.
        /// </summary>
        internal VertexBuffer m_VertexBuffer;

        public VertexBuffer VertexBuffer { get { return m_VertexBuffer; } }

        /// <summary>
        /// offsetInBytes and vertexStride are checked and then dropped, whereas XNA keeps them and
        /// exposes them as OffsetInBytes and VertexStride.
        /// </summary>
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            if (offsetInBytes < 0 || vertexStride < 0)
                throw new ArgumentException("offsetInBytes and vertexStride must not be negative.");
            m_VertexBuffer = vb;
        }
    }

    public sealed class VertexStreamCollection
    {
        readonly VertexStream[] m_Streams;

        internal VertexStreamCollection(int count)
        {
            m_Streams = new VertexStream[count];
            for (int i = 0; i < count; i++)
                m_Streams[i] = new VertexStream();
        }

        public VertexStream this[int index] { get { return m_Streams[index]; } }
    }
}
