/*
 * An internal class whose only member is an empty constructor.
 */
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Engine
{
    class SpriteRenderer
    {
        public SpriteRenderer()
        {

        }
    }
}
