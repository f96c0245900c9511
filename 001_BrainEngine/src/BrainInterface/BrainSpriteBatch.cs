using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.BrainGraphics;
using BrainEngine.Interface;

namespace BrainEngine.BrainInterface
{
    public class BrainSpriteBatch
    {
        // vertext array for our main 2 triangles that define quad to draw the sprite on
        VertexStructure2D[] m_QuadVertices = new VertexStructure2D[6];

        public BrainSpriteBatch()
        {

        }
    }
}
