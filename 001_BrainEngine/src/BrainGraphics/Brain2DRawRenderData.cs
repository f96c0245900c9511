/*
 * Holds one queued 2D draw, either a text string or a textured quad, and draws it into a
 * caller-supplied SpriteBatch according to Type.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.Interface;
using BrainEngine.Interface.Controls;

namespace BrainEngine.BrainGraphics
{
    internal class Brain2DRawRenderData
    {
        /// <summary>
        /// Selects which fields Render reads: Text uses the font, text, alignment, position and
        /// scale factor; Quad uses the texture, rectangle, color and sprite effects.
        /// </summary>
        internal Brain2DType Type;

        public SpriteFont Font;
        public Texture2D Texture;
        public StringBuilder FinalText;
        public Rectangle Rectangle;
        public SpriteEffects SpriteFX;
        public float ScaleFactor;
        public TextHorizontalAlignment HAlign;
        public TextVerticalAlignment VAlign;
        public Vector2 Position;
        public Color Color;
        public ControlEffectID FX;
        public Vector2 Scale;

        internal void Render(SpriteBatch sprite)
        {
            // Any other Type value draws nothing.
            switch (this.Type)
            {
                case Brain2DType.Text:
                    Text.DrawText(sprite, Font, Color, FinalText, HAlign, VAlign, Position, ScaleFactor);
                    break;
                case Brain2DType.Quad:
                    sprite.Draw(Texture, Rectangle, null, Color, 0, new Vector2(0, 0), SpriteFX, 0);
                    break;
            }
        }
    }
}
