// Stand-in for XNA Game Studio 3.1: graphics (GraphicsResource, the base of textures, buffers, declarations, effects).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        GraphicsDevice m_GraphicsDevice;

        internal GraphicsResource(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
                throw new ArgumentNullException("graphicsDevice");
            m_GraphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice { get { return m_GraphicsDevice; } }

        public void Dispose()
        {
        }
    }
}
