/*
 * Button control that draws its Normal texture tinted by Color and Alpha. It lays the Highlight
 * texture over it whenever it is not dehighlighted, and writes centred text on top. LoadImages
 * must run before drawing, since the control's size comes from the Normal texture.
 */
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Interface;
namespace BrainEngine.Interface.Controls
{
    public class UIButton2 : Control
    {
        private Texture2D[] mTextures;
        public Texture2D[] Textures
        {
            get { return mTextures; }
        }
        /// <summary>
        /// Marks the control as taking input and focus and sets up a three-slot texture array
        /// indexed by Textures2D values.
        /// </summary>
        public UIButton2(SpriteFont font)
        {
            m_Font = font;
            m_UsesInput = true;
            m_ReceivesFocus = true;

            mTextures = new Texture2D[3];
            m_Text = new Text();
            Text.ScaleFactor = .8f;
            m_Text.Chars = "Testing this";
            m_Text.HAlignment = TextHorizontalAlignment.Center;
            m_Text.VAlignment = TextVerticalAlignment.Center;
            BoundaryBias = new Microsoft.Xna.Framework.Vector4(.1f, .3f, .83f, .4f);
        }
        /// <summary>
        /// down may be null, leaving that slot empty. The Normal texture sets Width and Height, and
        /// X and Y are reset to 0, so position the button after this call.
        /// </summary>
        public void LoadImages(string normal, string high, string down)
        {
            mTextures[(int)Textures2D.Normal] = InterfaceDevice.LoadTexture(normal);
            mTextures[(int)Textures2D.Highlight] = InterfaceDevice.LoadTexture(high);
            if (down != null)
            {
                mTextures[(int)Textures2D.Down] = InterfaceDevice.LoadTexture(down);

            }
            m_X = 0;
            m_Y = 0;
            m_Width = mTextures[(int)Textures2D.Normal].Width;
            m_Height = mTextures[(int)Textures2D.Normal].Height;

        }
        public override void DrawContents()
        {
            Microsoft.Xna.Framework.Graphics.Color final_color = new Microsoft.Xna.Framework.Graphics.Color(
                m_Color.R, m_Color.G, m_Color.B, (byte)(Alpha));

            InterfaceDevice.DrawSprite(X, Y, Width, Height, mTextures[(int)Textures2D.Normal], 
                new Microsoft.Xna.Framework.Graphics.Color(Color.R, Color.G, Color.B, (byte)(Alpha)), 
                EffectID, SpriteEffects);

            if (StateHighlight != ControlStateHighlight.Dehilighted)
            {

                InterfaceDevice.DrawSprite(X, Y, Width, Height, mTextures[(int)Textures2D.Highlight], 
                    HighlightFinalColor, EffectID, SpriteEffects);

            }
            DrawText(Alpha);

        }
        void DrawText(float alpha)
        {
            // Text is centred horizontally at X + Width / 2 and placed at Y + Height / 1.825, a
            // little below the middle: with Y 100 and Height 40 it lands at about 121.9.
            m_Text.Position = new Microsoft.Xna.Framework.Vector3(Width / 2 + X, Y + Height / 1.825f, .5f);
            InterfaceDevice.DrawText(Text, Font, Microsoft.Xna.Framework.Graphics.Color.White, alpha);



        }
    }
}
