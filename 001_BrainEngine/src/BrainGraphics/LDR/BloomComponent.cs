using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics.LDR
{
    /// <summary>
    /// Low dynamic range bloom over the finished 3D image: the back buffer is resolved, its parts
    /// brighter than the threshold are drawn into a half-size target, blurred, and drawn back over
    /// the whole screen added to the scene, each with its own intensity and saturation. Nothing is
    /// drawn until the scene hands over its BloomSettings.
    /// </summary>
    public class BloomComponent
    {
        private Effect m_BloomExtract;
        private Effect m_BloomCombine;
        private SpriteBatch m_SpriteBatch;

        private ResolveTexture2D m_ResolveTarget;
        private BrainRenderTarget m_ExtractRT;
        private BrainGaussianBlur m_GaussianBlur;

        private BloomSettings m_BloomSettings;
        public BloomSettings BloomSettings
        {
            get { return m_BloomSettings; }
            set { m_BloomSettings = value; }
        }

        public BloomComponent()
        {
            m_BloomExtract = GraphicDevice.ShaderManager.GetShader(ShaderList.BloomExtract).D3DEffect;
            m_BloomCombine = GraphicDevice.ShaderManager.GetShader(ShaderList.BloomCombine).D3DEffect;
            m_SpriteBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);

            MakeRTs();
        }

        /// <summary>
        /// Makes the targets at the size of the back buffer: the resolved scene at full size, the
        /// bright parts and their blur at half size.
        /// </summary>
        public void MakeRTs()
        {
            int width = GraphicDevice.Direct3DDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicDevice.Direct3DDevice.PresentationParameters.BackBufferHeight;

            m_ResolveTarget = new ResolveTexture2D(GraphicDevice.Direct3DDevice, width, height, 1, SurfaceFormat.Color);
            m_ExtractRT = new BrainRenderTarget(width / 2, height / 2, SurfaceFormat.Color, null);
            m_GaussianBlur = new BrainGaussianBlur(width / 2, height / 2, SurfaceFormat.Color);
        }

        public void DestroyRTs()
        {
            if (m_ResolveTarget != null)
            {
                m_ResolveTarget.Dispose();
                m_ResolveTarget = null;
            }
            if (m_ExtractRT != null)
            {
                m_ExtractRT.Dispose();
                m_ExtractRT = null;
            }
            if (m_GaussianBlur != null)
            {
                m_GaussianBlur.Dispose();
                m_GaussianBlur = null;
            }
        }

        public void Draw()
        {
            if (m_BloomSettings == null || m_ResolveTarget == null)
                return;

            // The depth buffer is detached for the full-screen quads, which differ in size from it.
            DepthStencilBuffer old = GraphicDevice.Direct3DDevice.DepthStencilBuffer;
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = null;

            GraphicDevice.Direct3DDevice.ResolveBackBuffer(m_ResolveTarget);

            // 1. the parts brighter than the threshold, into the half-size target
            m_BloomExtract.Parameters["BloomThreshold"].SetValue(m_BloomSettings.BloomThreshold);
            m_ExtractRT.Enable(null);
            DrawFullscreenQuad(m_ResolveTarget, m_ExtractRT.RenderTarget.Width, m_ExtractRT.RenderTarget.Height, m_BloomExtract);

            // 2. blurred; the blur ends on the back buffer
            m_GaussianBlur.Theta = m_BloomSettings.BlurAmount;
            m_GaussianBlur.Blur(m_ExtractRT.RenderTarget);

            // 3. the blur over the whole screen, added to the scene
            m_BloomCombine.Parameters["BloomIntensity"].SetValue(m_BloomSettings.BloomIntensity);
            m_BloomCombine.Parameters["BaseIntensity"].SetValue(m_BloomSettings.BaseIntensity);
            m_BloomCombine.Parameters["BloomSaturation"].SetValue(m_BloomSettings.BloomSaturation);
            m_BloomCombine.Parameters["BaseSaturation"].SetValue(m_BloomSettings.BaseSaturation);
            m_BloomCombine.Parameters["BaseTexture"].SetValue(m_ResolveTarget);
            DrawFullscreenQuad(m_GaussianBlur.BluredTexture, m_ResolveTarget.Width, m_ResolveTarget.Height, m_BloomCombine);

            GraphicDevice.Direct3DDevice.DepthStencilBuffer = old;
            GraphicDevice.ResetSpriteBatchStates();
        }

        /// <summary>
        /// The sprite batch draws the texture over the target under the effect's first pass, so the
        /// effect's pixel shader replaces the sprite one.
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            m_SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            m_SpriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            m_SpriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        public void Dispose()
        {
            DestroyRTs();
            if (m_SpriteBatch != null)
            {
                m_SpriteBatch.Dispose();
                m_SpriteBatch = null;
            }
        }
    }
}
