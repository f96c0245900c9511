using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Two-pass blur: a horizontal pass into render target 0, then a vertical pass from target 0
    /// into target 1, which BluredTexture reads. Target 0 stays the intermediate result between the
    /// passes.
    /// </summary>
    public class BrainGaussianBlur
    {
        /// <summary>
        /// The RT's the Blur process aint (only for debug)
        /// </summary>
        private BrainRenderTarget[] m_BlurRenderTarget = null;
        /// <summary>
        /// Get the Blured texture from the rendertarget
        /// </summary>
        public Texture2D BluredTexture
        {
             get {
                // Only valid after a Blur call has filled target 1, and before Dispose, which
                // nulls the array entries.
                return m_BlurRenderTarget[1].RenderTarget.GetTexture();
            }
        }

        /// <summary>
        /// Used both as the deviation in the exponent and inside the square root of the normalizing
        /// factor. The factor cancels out because SetBlurEffectParameters divides by the total
        /// weight, so only the exponent shapes the curve.
        /// </summary>
        private float m_Theta = 1f;             // Gaussian Distribution
        public float Theta
        {
            get { return m_Theta; }
            set { m_Theta = value; }
        }
        private Effect gaussianBlurEffect = null;   // Blur Effect
        private SpriteBatch mSpriteBatch = null;    // Spritebatch

        private EffectParameter mWeightParam; // Gefundene Parameter im Shader
        private EffectParameter mOffsetsParam;// Gefundene Parameter im Shader
        private float[] mSampleWeights = null;      // Wird vom Shader mit neuen Daten gefüllt
        private Vector2[] mSampleOffsets = null;    // Wird vom Shader mit neuen Daten gefüllt

        private Vector2[] sampleOffsetsH = new Vector2[15]; // Daten für H-Shader
        private float[] sampleWeightsH = new float[15];     // Daten für H-Shader
        private Vector2[] sampleOffsetsV = new Vector2[15]; // Daten für V-Shader
        private float[] sampleWeightsV = new float[15];     // Daten für V-Shader

        /// <summary>
        /// Flag, ob das BlurVorgang mit BlurWithRT der mit Blur gestartet wurde. (Das will man nicht doppelt auf einer Render Target)
        /// </summary>
        private bool mUsedRenderTargetFunction = false;

        public BrainGaussianBlur(int width,int height,SurfaceFormat format)
        {
            m_BlurRenderTarget = new BrainRenderTarget[2];
            m_BlurRenderTarget[0] = new BrainRenderTarget(width, height, format, null);
            m_BlurRenderTarget[1] = new BrainRenderTarget(width, height, format, null);
            // Shader ziehen
            gaussianBlurEffect = GraphicDevice.ShaderManager.GetShader(ShaderList.GaussianBlur).D3DEffect;
            // Neuen Spritebatch anlegen
            mSpriteBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);
            // Wights-Gewichtung von dem Shader einholen
            mWeightParam = gaussianBlurEffect.Parameters["SampleWeights"];
            // Offsets-Berechnung von dem Shader einholen
            mOffsetsParam = gaussianBlurEffect.Parameters["SampleOffsets"];
            // The sample count comes from the shader's SampleWeights array, so the CPU arrays
            // always match the shader's size. The offsets array is sized from the same count,
            // which assumes SampleOffsets has at least as many elements.
            int count = mWeightParam.Elements.Count;
            mSampleWeights = new float[count];
            mSampleOffsets = new Vector2[count];
        }
        /// <summary>
        ///Remake Rts for new Resolution
        /// </summary>
        public void RemakeRTs(int width, int height, SurfaceFormat format)
        {
            m_BlurRenderTarget[0].Dispose();
            m_BlurRenderTarget[1].Dispose();
            m_BlurRenderTarget[0] = new BrainRenderTarget(width, height, format, null);
            m_BlurRenderTarget[1] = new BrainRenderTarget(width, height, format, null);

        }
        /// <summary>
        /// Release the render targets and the sprite batch
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < m_BlurRenderTarget.Length; i++)
            {
                m_BlurRenderTarget[i].Dispose();
                m_BlurRenderTarget[i] = null;
            }
            // Spritebatch entfernen
            if (mSpriteBatch != null)
            {
                mSpriteBatch.Dispose();
                mSpriteBatch = null;
            }
        }
        /// <summary>
        /// Create Gaussian Blur from RenderTarget
        /// </summary>
        /// <param name="target"></param>
        public void Blur(RenderTarget2D target)
        {
            // Target 0 is enabled here, before the source texture is read. The flag tells the
            // texture overload not to enable it a second time, and that overload clears the flag
            // again.
            mUsedRenderTargetFunction = true;
            // RT 1 setzen und löschen
            m_BlurRenderTarget[0].Enable(null);
            // GetTexture is called on the source target before it is bound again, so target 0 must
            // be a different surface from the input target.
            Blur(target.GetTexture());
        }
        /// <summary>
        /// Create Gaussian Blur from Texture
        /// </summary>
        /// <param name="texture"></param>
        public void Blur(Texture2D texture)
        {
            //Tiefenpuffer entfernen das sonst Fehler kommen
            DepthStencilBuffer old = GraphicDevice.Direct3DDevice.DepthStencilBuffer;
            // The device depth buffer is detached for both passes and restored at the end. Keeping
            // it attached can fail when its size differs from the blur targets.
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = null;
            gaussianBlurEffect.Begin();

            if (!mUsedRenderTargetFunction)  // wenn die eigene InputRT function benutzt wurde, NICHT nochmal BlurRT setzen
                m_BlurRenderTarget[0].Enable(null);


            // The flag is reset at once, so the next call through the texture overload enables
            // target 0 on its own.
            mUsedRenderTargetFunction = false;
            #region first H-Shader
            // Blur data setzen
            SetBlurEffectParameters(1.0f / (float)m_BlurRenderTarget[0].RenderTarget.Width, 0);
            // ScreenTexture mit dem Blur zeichnen
            DrawFullscreenQuad(texture, m_BlurRenderTarget[0].RenderTarget.Width, m_BlurRenderTarget[0].RenderTarget.Height, gaussianBlurEffect);
            #endregion
            #region then V-Shader
            // Blur data setzen V Shader
            SetBlurEffectParameters(0, 1.0f / m_BlurRenderTarget[0].RenderTarget.Height);
            // Enabling target 1 switches output away from target 0, so target 0's texture can be
            // sampled as the input of the vertical pass.
            m_BlurRenderTarget[1].Enable(null);
            DrawFullscreenQuad(m_BlurRenderTarget[0].RenderTarget.GetTexture(), m_BlurRenderTarget[1].RenderTarget.Width, m_BlurRenderTarget[1].RenderTarget.Height, gaussianBlurEffect);

            #endregion
            gaussianBlurEffect.End();

            // Rendertarget zurucksetzen
            GraphicDevice.Direct3DDevice.SetRenderTarget(0, null);
            // Alte Tiefenpuffer wieder setzen
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = old;
            // Normale Drawstates
            GraphicDevice.ResetSpriteBatchStates();
        }
        /// <summary>
        /// Zeichnet Quad auf den Bildschirm bzw. RenderTarget
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        private void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            // SpriteBlendMode.None writes the blurred result over the target without blending. The
            // batch is immediate, so the sprite is drawn at once inside the effect pass and the
            // blur pixel shader replaces the SpriteBatch one.
            mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.CurrentTechnique.Passes[0].Begin();
            mSpriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            effect.CurrentTechnique.Passes[0].End();
            mSpriteBatch.End();
        }

        /// <summary>
        /// Interne Funktion, die die Parameter an den Shader uebertraegt
        /// </summary>
        /// <param name="dx">niedriger Value -> mehr unschaerfe</param>
        /// <param name="dy">niedriger Value -> mehr unschaerfe</param>
        private void SetBlurEffectParameters(float dx, float dy)
        {
            // Weight-Berechnung
            mSampleWeights[0] = ComputeGaussian(0);
            mSampleOffsets[0] = new Vector2(0);

            // Weights are filled symmetrically, with slot 0 as the centre tap and each later pair
            // mirrored at plus and minus the offset. Dividing by the total makes them sum to 1,
            // which keeps brightness unchanged.
            float totalWeights =mSampleWeights[0];

            // With an odd count, e.g. 15, this loop fills pairs 1..14. With an even count, index
            // i*2+2 runs past the end of the arrays on the last pair.
            for (int i = 0; i < (mSampleOffsets.Length) / 2; i++)
            {
                float weight = ComputeGaussian(i + 1f);

                mSampleWeights[i * 2 + 1] = weight;
                mSampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // The half-texel offset (1.5, 3.5, 5.5…) places each tap between two texels, so
                // bilinear filtering averages them. Tap i=0 lands at 1.5 times dx.
                float sampleOffset = i * 2 + 1.5f;
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;
                mSampleOffsets[i * 2 + 1] = delta;
                mSampleOffsets[i * 2 + 2] = -delta; 
            }

            for (int i = 0; i < mSampleWeights.Length; i++)
            {
                mSampleWeights[i] /= totalWeights;
            }
            mWeightParam.SetValue(mSampleWeights);
            mOffsetsParam.SetValue(mSampleOffsets);
        }
        /// <summary>
        /// Funktion, zur Gaussian-Berechnung
        /// </summary>
        /// <param name="n"></param>
        /// <returns>Wert zurück</returns>
        private float ComputeGaussian(float n)
        {
            // The result is 1/sqrt(2π·θ)·exp(−n²/(2θ²)). With θ=1 and n=1 this gives about
            // 0.399·0.607 ≈ 0.242. θ must not be 0.
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * m_Theta)) *
                               Math.Exp(-(n * n) / (2 * m_Theta * m_Theta)));
        }

    }
}
