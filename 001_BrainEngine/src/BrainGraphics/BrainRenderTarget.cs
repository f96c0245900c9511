/*
 * Wraps a render target of a given size and format, with an optional depth-stencil buffer of the
 * same size, so that drawing can be sent to it and then sent back. Enable binds the target to slot
 * 0, swaps in its own depth buffer while remembering the device's current one, and clears when
 * given a color. Restore unbinds slot 0 and puts the remembered depth buffer back. Enable and
 * Restore therefore belong in pairs, and Dispose releases both surfaces.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGraphics
{
    public class BrainRenderTarget
    {
        private RenderTarget2D m_RenderTarget;

        public RenderTarget2D RenderTarget
        {
            get { return this.m_RenderTarget; }
        }

        private DepthStencilBuffer m_DepthStencilSurface;
        private DepthStencilBuffer m_OriginalDepthStencilRef;


        /// <summary>
        /// A null depth_buffer creates no depth surface of its own, so Enable keeps whatever depth
        /// buffer the device already has and clears only the color target.
        /// </summary>
        public BrainRenderTarget(int width, int height, SurfaceFormat format, DepthFormat? depth_buffer)
        {
            m_RenderTarget = new RenderTarget2D(GraphicDevice.Direct3DDevice, width, height, 1, format);

            if(depth_buffer.HasValue)
                m_DepthStencilSurface = new DepthStencilBuffer(GraphicDevice.Direct3DDevice, width, height, depth_buffer.Value);
        }

        public void Dispose()
        {
            if (m_RenderTarget != null)
            {
                m_RenderTarget.Dispose();
                m_RenderTarget = null;
            }

            if (m_DepthStencilSurface != null)
            {
                m_DepthStencilSurface.Dispose();
                m_DepthStencilSurface = null;
            }

            m_OriginalDepthStencilRef = null;
        }

        /// <summary>
        /// A null clear_color skips clearing entirely. Otherwise depth is cleared to 1.0 and
        /// stencil to 0, but only when this target owns a depth surface.
        /// </summary>
        public void Enable(Color? clear_color)
        {
            GraphicDevice.Direct3DDevice.SetRenderTarget(0, m_RenderTarget);

            ClearOptions options = ClearOptions.Target;

            if (m_DepthStencilSurface != null)
            {
                // Kept for Restore to put back.
                m_OriginalDepthStencilRef = GraphicDevice.Direct3DDevice.DepthStencilBuffer;
                GraphicDevice.Direct3DDevice.DepthStencilBuffer = m_DepthStencilSurface;
                options |= ClearOptions.DepthBuffer;
            }

            if(clear_color.HasValue)
                GraphicDevice.Direct3DDevice.Clear(options, (Color)clear_color, 1.0f, 0);
        }

        public void Restore()
        {
            GraphicDevice.Direct3DDevice.SetRenderTarget(0, null);

            // Only an Enable call that swapped in an owned depth surface sets this reference, so
            // targets without one leave the device's depth buffer alone here.
            if (m_OriginalDepthStencilRef != null)
                GraphicDevice.Direct3DDevice.DepthStencilBuffer = m_OriginalDepthStencilRef;
        }
    }
}
