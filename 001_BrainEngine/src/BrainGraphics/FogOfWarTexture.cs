/*
 * Keeps a 128x128 fog-of-war mask as packed colors in memory and uploads it, blurred, to the GPU
 * only when needed. Set and Clear swap in a new pixel array and raise the changed flag.
 * PrepareForRender uploads the array and reruns the Gaussian blur when that flag is set, then
 * lowers it. RenderTexture hands out the blurred result.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    public class FogOfWarTexture
    {
        public const int Size = 128;
        private Texture2D m_OriginalTexture;
        private BrainGaussianBlur m_BlurEffect;
        private uint[] m_WriteData = new uint[Size * Size];
        /// <summary>
        /// Left at the default of zero in every entry, so Clear yields all pixels with every
        /// channel at zero.
        /// </summary>
        private uint[] m_ClearedData = new uint[Size * Size];

        public Texture2D RenderTexture
        {
            get { return m_BlurEffect.BluredTexture; }
        }

        public bool Changed
        {
            get { return m_Changed; }
            set { m_Changed = value; }
        }
        /// <summary>
        /// Starts raised so the first PrepareForRender always uploads and blurs.
        /// </summary>
        private bool m_Changed = true;

        public FogOfWarTexture()
        {
            m_OriginalTexture = new Texture2D(GraphicDevice.Direct3DDevice, Size, Size, 1, TextureUsage.None, SurfaceFormat.Color);

            m_BlurEffect = new BrainGaussianBlur(Size, Size, SurfaceFormat.Color);
            m_BlurEffect.Theta = 1.3f;

            //Null auffüllen
            for (int x = 0; x < Size; x++)
            {
                for (int y = 0; y < Size; y++)
                {
                    m_WriteData[(Size - 1 - x) * Size + y] = new Color(0, 0, 0, 0).PackedValue;
                }
            }

            // Clearing and preparing here means RenderTexture already holds a blurred texture
            // before the first outside update.
            Clear();
            PrepareForRender();
        }

        public void Set(uint[] data)
        {
            // The caller's array is kept by reference and uploaded whole on the next
            // PrepareForRender, one packed color per pixel.
            m_WriteData = data;
            m_Changed = true;
        }

        internal void PrepareForRender()
        {
            if (m_Changed)
            {
                m_OriginalTexture.SetData<uint>(m_WriteData);
                m_BlurEffect.Blur(m_OriginalTexture);

                m_Changed = false;
            }
        }

        public void Clear()
        {
            // Points at the shared cleared array instead of zeroing the current one.
            m_WriteData = m_ClearedData;
            m_Changed = true;
        }
    }
}
