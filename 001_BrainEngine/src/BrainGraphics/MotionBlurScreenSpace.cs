/*
 * Adds screen-space motion blur by blending each frame with the previously blurred one. Render
 * resolves the back buffer into slot 1, has the MotionBlur effect combine slot 0 and slot 1 on a
 * full-screen quad into a sum render target, draws that result back over the back buffer, then
 * resolves the blended image into slot 0 for the next frame. The resolve textures and sum target
 * match the back buffer size and are rebuilt whenever DeviceCreated fires. The depth buffer and
 * depth tests are switched off during Render and restored after.
 */
using System;
using BrainEngine.BrainGraphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    public class MotionBlurScreenSpace
    {
        private SpriteBatch m_SpriteBatch;
        private Effect m_MotionBlur;

        private BrainRenderTarget m_SumBufferRT = null;
        
        /// <summary>
        /// The two indexes never change: slot 1 always receives the raw current frame and slot 0
        /// the blurred output of the last Render, which feeds into the next one.
        /// </summary>
        ResolveTexture2D[] m_ResolvedBackBuffer = new ResolveTexture2D[2];
        int m_ThisFrameIndex = 1;
        int m_LastFrameIndex = 0;

        private float m_BlurFactor = 0.8f;

        /// <summary>
        /// When false, Render returns before touching device state, so slot 0 keeps its last
        /// blurred image.
        /// </summary>
        private bool m_Enabled = true;

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public MotionBlurScreenSpace()
        {
            m_MotionBlur = GraphicDevice.ShaderManager.GetShader(ShaderList.MotionBlur).D3DEffect;
            m_SpriteBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);

            GraphicDevice.DeviceManager.DeviceCreated += new EventHandler(DeviceManager_DeviceCreated);
            // Called directly so the targets exist before the first Render, since the event only
            // fires on later device creation.
            DeviceManager_DeviceCreated(null, new EventArgs());
        }


        void DeviceManager_DeviceCreated(object sender, EventArgs e)
        {
            int width = GraphicDevice.Direct3DDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicDevice.Direct3DDevice.PresentationParameters.BackBufferHeight;

            // Old targets are disposed before being replaced, so a device re-creation does not
            // leave them allocated.
            if (m_SumBufferRT != null)
                m_SumBufferRT.Dispose();
            m_SumBufferRT =
                new BrainRenderTarget(width, height, SurfaceFormat.Color, null);
            
            for (int i = 0; i < m_ResolvedBackBuffer.Length; i++)
            {
                if (m_ResolvedBackBuffer[i] != null)
                    m_ResolvedBackBuffer[i].Dispose();
                m_ResolvedBackBuffer[i] = new ResolveTexture2D(
                    GraphicDevice.Direct3DDevice,
                    width,
                    height,
                    1,
                    SurfaceFormat.Color);
            }
        }

        private void DoRender()
        {
        }

        public void Render()
        {
            if (!m_Enabled)
                return;

            // The current depth-stencil buffer is saved here and put back at the end.
            DepthStencilBuffer DS = GraphicDevice.Direct3DDevice.DepthStencilBuffer;
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = null;

            GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = false;
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable = false;

            GraphicDevice.Direct3DDevice.ResolveBackBuffer(
                m_ResolvedBackBuffer[m_ThisFrameIndex]);
            
            m_MotionBlur.Parameters["BlurFactor"].SetValue(
                m_BlurFactor);

            m_MotionBlur.Parameters["BackBufferTexture0"].SetValue(
                m_ResolvedBackBuffer[m_LastFrameIndex]);

            m_MotionBlur.Parameters["BackBufferTexture1"].SetValue(
                m_ResolvedBackBuffer[m_ThisFrameIndex]);

            // Draws from here until Restore go to the sum target.
            m_SumBufferRT.Enable(Color.Black);

            // Blend mode None, so the quad overwrites the target instead of blending with it.
            m_SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            
            m_MotionBlur.Begin();
            
            // The batch is immediate, so the quad is drawn at once under the pass's shader; it
            // ends inside each pass. Later passes draw without a matching Begin.
            for (int i = 0; i < m_MotionBlur.CurrentTechnique.Passes.Count; i++)
            {
                m_MotionBlur.CurrentTechnique.Passes[i].Begin();

                m_SpriteBatch.Draw(GraphicDevice.WhiteTexture,
                    new Rectangle(0, 0,
                        m_ResolvedBackBuffer[0].Width, m_ResolvedBackBuffer[0].Height), Color.White);
                m_SpriteBatch.End();

                m_MotionBlur.CurrentTechnique.Passes[i].End();
            }

            m_MotionBlur.End();

            m_SumBufferRT.Restore();

            m_SpriteBatch.Begin(SpriteBlendMode.None);
            m_SpriteBatch.Draw(m_SumBufferRT.RenderTarget.GetTexture(),
                new Rectangle(0, 0, m_ResolvedBackBuffer[0].Width,
                    m_ResolvedBackBuffer[0].Height), Color.White);
            m_SpriteBatch.End();

            // Captures the blended result, not the raw frame, so the next Render blends against
            // already-blurred history.
            GraphicDevice.Direct3DDevice.ResolveBackBuffer(
                 m_ResolvedBackBuffer[m_LastFrameIndex]);

            // Depth tests and writes are re-enabled unconditionally, whatever they were before
            // Render.
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable = true;
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = DS;
        }

        public void Dispose()
        {
            GraphicDevice.DeviceManager.DeviceCreated -= new EventHandler(DeviceManager_DeviceCreated);
            m_SpriteBatch.Dispose();
            m_SumBufferRT.Dispose();
            for (int i = 0; i < m_ResolvedBackBuffer.Length; i++)
                m_ResolvedBackBuffer[i].Dispose();
        }
    }
}
