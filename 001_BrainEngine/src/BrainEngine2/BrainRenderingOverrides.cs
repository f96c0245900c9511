/*
 * Holds render-state overrides; at present a single public Wireframe flag, which is false unless
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainEngine2
{
    public class BrainRenderingOverrides
    {
        public bool Wireframe;

        public BrainRenderingOverrides()
        {
        }
    }
}
