/*
 * Declares an empty rendering helper class that has only a parameterless constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.BrainGraphics;

namespace BrainEngine.BrainGraphics.Rendering
{
    public class BrainRenderHelpers
    {
        public BrainRenderHelpers()
        {

        }
    }
}
