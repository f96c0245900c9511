// Stand-in for XNA Game Studio 3.1: graphics (GraphicsDevice).
// A plain stand-in: it keeps what is set on it and returns it when read; draw calls check their
// arguments and draw nothing. The screen: SpriteBatch.DrawString adds its string to the frame's text,
// and Present writes that text to standard output when it differs from the last frame written.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice : IDisposable
    {
        const int SamplerCount = 16;

        GraphicsAdapter m_Adapter;
        PresentationParameters m_PresentationParameters;
        RenderState m_RenderState = new RenderState();
        SamplerStateCollection m_SamplerStates = new SamplerStateCollection(SamplerCount);
        TextureCollection m_Textures = new TextureCollection(SamplerCount);
        VertexStreamCollection m_Vertices = new VertexStreamCollection(SamplerCount);
        RenderTarget2D[] m_RenderTargets = new RenderTarget2D[4];
        Viewport m_Viewport;

        List<string> m_FrameText = new List<string>();
        string m_LastFrameWritten = "";

        /// <summary>
        /// deviceType and renderWindowHandle are only accepted, never used; unlike XNA, there is no
        /// window here to present into.
        /// </summary>
        public GraphicsDevice(GraphicsAdapter adapter, DeviceType deviceType, IntPtr renderWindowHandle,
            PresentationParameters presentationParameters)
        {
            if (adapter == null)
                throw new ArgumentNullException("adapter");
            if (presentationParameters == null)
                throw new ArgumentNullException("presentationParameters");
            m_Adapter = adapter;
            ApplyPresentationParameters(presentationParameters);
        }

        void ApplyPresentationParameters(PresentationParameters presentationParameters)
        {
            m_PresentationParameters = presentationParameters.Clone();
            DepthStencilBuffer = m_PresentationParameters.EnableAutoDepthStencil
                ? new DepthStencilBuffer(this, m_PresentationParameters.BackBufferWidth,
                    m_PresentationParameters.BackBufferHeight, m_PresentationParameters.AutoDepthStencilFormat)
                : null;
            SetRenderTarget(0, null);
        }

#pragma warning disable 0067 // never raised: the stand-in device is never lost
        public event EventHandler DeviceLost;
#pragma warning restore 0067
        public event EventHandler DeviceReset;

        public PresentationParameters PresentationParameters { get { return m_PresentationParameters; } }
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get { return m_Adapter.GetCapabilities(DeviceType.Hardware); } }
        public RenderState RenderState { get { return m_RenderState; } }
        public SamplerStateCollection SamplerStates { get { return m_SamplerStates; } }
        public TextureCollection Textures { get { return m_Textures; } }
        public VertexStreamCollection Vertices { get { return m_Vertices; } }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexShader VertexShader { get; set; }
        public PixelShader PixelShader { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }

        public Viewport Viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        /// <summary>
        /// As in XNA, setting a target also sets the viewport to cover it (the back buffer for null).
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            if (renderTargetIndex < 0 || renderTargetIndex >= m_RenderTargets.Length)
                throw new ArgumentOutOfRangeException("renderTargetIndex");
            m_RenderTargets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex == 0)
            {
                Viewport viewport = new Viewport();
                viewport.Width = renderTarget != null ? renderTarget.Width : m_PresentationParameters.BackBufferWidth;
                viewport.Height = renderTarget != null ? renderTarget.Height : m_PresentationParameters.BackBufferHeight;
                viewport.MaxDepth = 1;
                m_Viewport = viewport;
            }
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return m_RenderTargets[renderTargetIndex];
        }

        /// <summary>
        /// Only the argument is checked; unlike XNA, nothing is copied from the back buffer into
        /// resolveTarget, so its texture keeps whatever data it already had.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            if (resolveTarget == null)
                throw new ArgumentNullException("resolveTarget");
        }

        /// <summary>
        /// This overload clears nothing and does not tell the Cleared hook, unlike XNA, which fills
        /// the target with the color.
        /// </summary>
        public void Clear(Color color)
        {
        }

        // Stand-in only: told of each such clear and the target it clears (null for the back buffer),
        // so a test can see what a target starts as.
        public static Action<RenderTarget2D, Color> Cleared;

        /// <summary>
        /// No target, depth or stencil buffer is cleared here; options, depth and stencil are
        /// ignored, and only the Cleared hook hears of the call.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            if (Cleared != null) Cleared(m_RenderTargets[0], color);
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            CheckCount(startVertex, "startVertex");
            CheckCount(primitiveCount, "primitiveCount");
            CheckDeclaration();
            CheckStream();
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primitiveCount)
        {
            CheckCount(minVertexIndex, "minVertexIndex");
            CheckCount(numVertices, "numVertices");
            CheckCount(startIndex, "startIndex");
            CheckCount(primitiveCount, "primitiveCount");
            CheckDeclaration();
            CheckStream();
            if (Indices == null)
                throw new InvalidOperationException("An index buffer must be set on the device before drawing indexed primitives.");
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null)
                throw new ArgumentNullException("vertexData");
            CheckCount(vertexOffset, "vertexOffset");
            CheckCount(primitiveCount, "primitiveCount");
            CheckDeclaration();
            if (vertexOffset + VertexCount(primitiveType, primitiveCount) > vertexData.Length)
                throw new ArgumentOutOfRangeException("primitiveCount", "The vertex data is too short for the primitive count.");
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
            int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null)
                throw new ArgumentNullException("vertexData");
            if (indexData == null)
                throw new ArgumentNullException("indexData");
            CheckCount(vertexOffset, "vertexOffset");
            CheckCount(numVertices, "numVertices");
            CheckCount(indexOffset, "indexOffset");
            CheckCount(primitiveCount, "primitiveCount");
            CheckDeclaration();
            if (vertexOffset + numVertices > vertexData.Length)
                throw new ArgumentOutOfRangeException("numVertices", "The vertex data is too short for the vertex count.");
            if (indexOffset + VertexCount(primitiveType, primitiveCount) > indexData.Length)
                throw new ArgumentOutOfRangeException("primitiveCount", "The index data is too short for the primitive count.");
        }

        static int VertexCount(PrimitiveType primitiveType, int primitiveCount)
        {
            switch (primitiveType)
            {
                case PrimitiveType.PointList: return primitiveCount;
                case PrimitiveType.LineList: return primitiveCount * 2;
                case PrimitiveType.LineStrip: return primitiveCount > 0 ? primitiveCount + 1 : 0;
                case PrimitiveType.TriangleList: return primitiveCount * 3;
                default: return primitiveCount > 0 ? primitiveCount + 2 : 0;
            }
        }

        static void CheckCount(int value, string name)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(name, "must not be negative.");
        }

        void CheckDeclaration()
        {
            if (VertexDeclaration == null)
                throw new InvalidOperationException("A vertex declaration must be set on the device before drawing.");
        }

        void CheckStream()
        {
            if (m_Vertices[0].VertexBuffer == null)
                throw new InvalidOperationException("A vertex buffer must be set on stream 0 before drawing.");
        }

        internal void AddFrameText(string text)
        {
            m_FrameText.Add(text);
        }

        /// <summary>
        /// Writes this frame's text (one line per DrawString) to standard output when it differs
        /// from the last frame written, then starts a new frame's text.
        /// </summary>
        public void Present()
        {
            string frame = string.Join("\n", m_FrameText);
            m_FrameText.Clear();
            if (frame == m_LastFrameWritten)
                return;
            m_LastFrameWritten = frame;
            if (frame.Length > 0)
                Console.Out.WriteLine(frame);
        }

        public void Reset(PresentationParameters presentationParameters)
        {
            if (presentationParameters == null)
                throw new ArgumentNullException("presentationParameters");
            ApplyPresentationParameters(presentationParameters);
            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nothing is released; the device stays usable after Dispose, unlike in XNA.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class VertexShader { }
    public sealed class PixelShader { }
}
