using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics.HDR
{
    /// <summary>
    /// Offsets are in texture coordinates: one texel is 1/width by 1/height, so sizes must be
    /// non-zero.
    /// </summary>
    public class SamplingHelper
    {
        /// <summary>
        /// Gets the offset amounts necesary in a 2x2 pixel sampling. 
        /// </summary>
        /// <param name="destTextureWidth"></param>
        /// <param name="destTextureHeight"></param>
        /// <returns></returns>
        public static Vector4[] Get2x2Offsets(int destTextureWidth, int destTextureHeight)
        {
            float tu = 1.0f / destTextureWidth;
            float tv = 1.0f / destTextureHeight;

            Vector4[] sampleOffsets = new Vector4[4];

            int idx = 0;
            for (int x = 0; x < 2; x++)
            {
                for (int y = 0; y < 2; y++)
                {
                    sampleOffsets[idx].X = (x - 0.5f) * tu;
                    sampleOffsets[idx].Y = (y - 0.5f) * tv;

                    idx++;
                }
            }

            return sampleOffsets;
        }

        /// <summary>
        /// Gets the offset amounts necesary in a 3x3 pixel sampling. 
        /// </summary>
        /// <param name="destTextureWidth"></param>
        /// <param name="destTextureHeight"></param>
        /// <returns></returns>
        public static Vector4[] Get3x3Offsets(int destTextureWidth, int destTextureHeight)
        {
            float tu = 1.0f / destTextureWidth;
            float tv = 1.0f / destTextureHeight;

            Vector4[] sampleOffsets = new Vector4[9];

            int idx = 0;
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    sampleOffsets[idx].X = (x - 1.0f) * tu;
                    sampleOffsets[idx].Y = (y - 1.0f) * tv;

                    idx++;
                }
            }

            return sampleOffsets;
        }

        /// <summary>
        /// Gets the offset amounts necesary in a 4x4 pixel sampling. 
        /// </summary>
        /// <param name="destTextureWidth"></param>
        /// <param name="destTextureHeight"></param>
        /// <returns></returns>
        public static Vector4[] Get4x4Offsets(int destTextureWidth, int destTextureHeight)
        {
            float tu = 1.0f / destTextureWidth;
            float tv = 1.0f / destTextureHeight;

            Vector4[] sampleOffsets = new Vector4[16];

            int idx = 0;
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    sampleOffsets[idx].X = (x - 1.5f) * tu;
                    sampleOffsets[idx].Y = (y - 1.5f) * tv;

                    idx++;
                }
            }

            return sampleOffsets;
        }

        /// <summary>
        /// Calculates the weighted offsets for a 1D convolution, used in gaussian blur. 
        /// </summary>
        /// <param name="numSamples"></param>
        /// <param name="destTextureDimensionLength"></param>
        /// <returns></returns>
        public static Vector4[] GetBlurWeightedOffsets(int numSamples, int destTextureDimensionLength)
        {
            float tu = 1.0f / destTextureDimensionLength;

            Vector4[] sampleOffsets = new Vector4[numSamples];

            // Centres the taps: five samples start at -2 and run to +2 texels.
            float start = -(numSamples - 1) / 2f;

            for (int i = 0; i < numSamples; i++)
            {
                sampleOffsets[i].X = start * tu;
                start++;

                // Maps i onto -1..1, so the weight falls from 0.2 at the centre to -0.05 at both
                // ends; the weights are not normalised.
                float x = 2.0f * i / (numSamples - 1.0f) - 1.0f;
                sampleOffsets[i].Y = -0.25f * x * x + 0.2f;
            }

            return sampleOffsets;
        }
    }
}
