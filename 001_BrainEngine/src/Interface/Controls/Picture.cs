/*
 * Draws a textured rectangle as an interface control at its position and size. If there is no
 * texture, it draws the device's white texture tinted by the control color, giving a solid
 * rectangle. The constructors differ only in where the texture comes from: the content pipeline,
 * InterfaceDevice.LoadTexture, a texture passed in, or none at all with just a color. Those given
 * no size take it from the texture.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public class Picture : Control
    {
        private Texture2D m_Texture;
        private bool m_InvertUVs = false;

        public Texture2D Texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public bool InvertUVs
        {
            get { return m_InvertUVs; }
            set { m_InvertUVs = value; }
        }

        public Picture() : base(){ }


        public Picture(float x, float y, float z, string file) : base()
        {
            this.m_X = x;
            this.m_Y = y;

            // Loads by content asset name through the content pipeline, unlike the other
            // constructors, which use InterfaceDevice.LoadTexture.
            m_Texture = BrainGraphics.GraphicDevice.ContentPipeline.Load<Texture2D>(file);

            this.m_Width = m_Texture.Width;
            this.m_Height = m_Texture.Height;
        }


        public Picture(float x, float y, float z, float width, float height, string image_file_name)
            : base()
        {
            this.m_X = x;
            this.m_Y = y;
            this.m_Width = width;
            this.m_Height = height;

            m_Texture = InterfaceDevice.LoadTexture(image_file_name);
        }


        public Picture(float x, float y, string image_file_name)
            : base()
        {
            this.m_X = x;
            this.m_Y = y;

            m_Texture = InterfaceDevice.LoadTexture(image_file_name);

            this.m_Width = m_Texture.Width;
            this.m_Height = m_Texture.Height;
        }


        public Picture(float x, float y, float z, float width, float height, Texture2D texture)
            : base()
        {
            this.m_X = x;
            this.m_Y = y;
            this.m_Width = width;
            this.m_Height = height;

            this.m_Texture = texture;
        }


        /// <summary>
        /// No texture is set, so DrawContents falls back to the white texture and the result is a
        /// flat rectangle in this color.
        /// </summary>
        public Picture(float x, float y, float z, float width, float height, Color color)
            : base()
        {
            this.m_X = x;
            this.m_Y = y;
            this.m_Width = width;
            this.m_Height = height;

            this.m_Color = color;
        }


        public override void DrawContents()
        {
            Texture2D tex = this.Texture;
            if (tex == null)
                tex = BrainGraphics.GraphicDevice.WhiteTexture;

            // The control's Alpha replaces the color's own alpha, cast to a byte.
            Color newColor = new Color(m_Color.R, m_Color.G, m_Color.B, (byte)Alpha);

            InterfaceDevice.DrawSprite(X, Y, Width, Height, tex, newColor, EffectID, this.SpriteEffects, this.mScale);
        }
    }
}
