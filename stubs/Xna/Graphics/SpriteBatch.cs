// Stand-in for XNA Game Studio 3.1: graphics (SpriteBatch).
// Draws nothing, except that DrawString adds its string to its device's frame text, which
// GraphicsDevice.Present writes to standard output. Begin / Draw / End are checked as in XNA, and as
// in XNA a sprite reaches the device, after the batch's own states, at Draw when Immediate, else at End.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        bool m_InBegin;
        SpriteBlendMode m_BlendMode;
        SpriteSortMode m_SortMode;
        readonly List<Texture2D> m_Sprites = new List<Texture2D>();

        // Stand-in only: told of each string drawn and where, so a test can see the layout.
        public static Action<string, Vector2> StringDrawn;
        // Stand-in only: told of each sprite as it reaches the device (at Draw when Immediate, at End
        // otherwise), so a test can see the device's shader and states it is drawn with.
        public static Action<Texture2D> SpriteDrawn;

        public SpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None, Matrix.Identity);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            Begin(blendMode, sortMode, stateMode, Matrix.Identity);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            if (m_InBegin)
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            m_InBegin = true;
            m_BlendMode = blendMode;
            m_SortMode = sortMode;
            if (sortMode == SpriteSortMode.Immediate)
                SetRenderState();
        }

        public void End()
        {
            if (!m_InBegin)
                throw new InvalidOperationException("Begin must be called before End can be called.");
            m_InBegin = false;
            if (m_SortMode == SpriteSortMode.Immediate)
                return;
            SetRenderState();
            foreach (Texture2D texture in m_Sprites)
                Submit(texture);
            m_Sprites.Clear();
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            CheckDraw(texture);
            Queue(texture);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            CheckDraw(texture);
            Queue(texture);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            AddText(spriteFont, text);
            if (StringDrawn != null) StringDrawn(text, position);
        }

        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            AddText(spriteFont, text == null ? null : text.ToString());
            if (StringDrawn != null) StringDrawn(text.ToString(), position);
        }

        void CheckDraw(Texture2D texture)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            if (!m_InBegin)
                throw new InvalidOperationException("Begin must be called before Draw can be called.");
        }

        void Queue(Texture2D texture)
        {
            if (m_SortMode == SpriteSortMode.Immediate)
                Submit(texture);
            else
                m_Sprites.Add(texture);
        }

        void Submit(Texture2D texture)
        {
            if (SpriteDrawn != null) SpriteDrawn(texture);
        }

        /// <summary>
        /// As in XNA, the batch sets its own shader (none here) and its blend states on the device
        /// before its sprites are drawn: at Begin when Immediate, at End otherwise.
        /// </summary>
        void SetRenderState()
        {
            GraphicsDevice.PixelShader = null;
            GraphicsDevice.RenderState.AlphaBlendEnable = m_BlendMode == SpriteBlendMode.AlphaBlend;
            if (m_BlendMode == SpriteBlendMode.AlphaBlend)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            }
        }

        void AddText(SpriteFont spriteFont, string text)
        {
            if (spriteFont == null)
                throw new ArgumentNullException("spriteFont");
            if (text == null)
                throw new ArgumentNullException("text");
            if (!m_InBegin)
                throw new InvalidOperationException("Begin must be called before DrawString can be called.");
            spriteFont.Measure(text);
            GraphicsDevice.AddFrameText(text);
        }
    }
}
