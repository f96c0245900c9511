/*
 * A static class whose Initialize method has an empty body, so calling it has no effect.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using BrainEngine.BrainGraphics.Lighting;

namespace BrainEngine
{
    public static class Engine
    {
        public static void Initialize()
        {
            
        }

    }
}
