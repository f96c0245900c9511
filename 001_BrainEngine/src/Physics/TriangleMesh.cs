/*
 * Holds a triangle array by reference, without copying it, so that a ray can be tested against
 * every triangle in turn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Physics
{
    public class TriangleMesh
    {
        private Triangle[] m_Triangles;

        public Triangle[] Triangles
        {
            get { return this.m_Triangles; }
        }

        public TriangleMesh(Triangle[] triangles)
        {
            this.m_Triangles = triangles;
        }
    }
}
