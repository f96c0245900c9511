/*
 * Builds a quad from six vertices drawn as a two-triangle list. The constructors size the vertex
 * array and then fill positions, colors and UVs through the setters. Every setter writes the
 * corners in one fixed order: bottom-left, top-left, top-right for the first triangle, then
 * top-right, bottom-right, bottom-left for the second. The setters can be called later to move,
 * tint or remap an existing quad without rebuilding it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static BrainEngine.BrainGraphics.VertexFormat;

namespace BrainEngine.BrainGraphics
{
    public class ModelRectangle3D : Geom3D
    {
        /// <summary>
        /// Centers the quad on position in the XZ plane, so width and length are half-extents. For
        /// example, position (0,0,0), width 1 and length 2 give corners from (-1,0,-2) to (1,0,2),
        /// a quad 2 by 4.
        /// </summary>
        public ModelRectangle3D(Vector3 position, float width, float length, Graphics.BrainMaterial material)
            : base()
        {
            // The array must hold six entries before the setters run, because each setter writes
            // indices 0 to 5.
            this.Vertices = new Geometry3D[6];
            SetPosition(position + new Vector3(-width, 0, -length), position + new Vector3(-width, 0, length), position + new Vector3(width, 0, length), position + new Vector3(width, 0, -length));
            SetColor(Color.White);
            // The top corners get v = 0 and the bottom corners get v = 1, so the texture's first
            // row lands on the top edge.
            SetUV(new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1));
            
            // Only this constructor turns lighting off on the material.
            m_LightingMaterial.Lit = false;
            BrainMaterial = material;
            AssignFrameShader();
            DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 2, Vertices);
        }
        public ModelRectangle3D(Vector3 bottom_left, Vector3 top_left, Vector3 top_right, Vector3 bottom_right,Graphics.BrainMaterial material)
            : base()
        {
            this.Vertices = new Geometry3D[6];
            SetPosition(bottom_left, top_left, top_right, bottom_right);
            SetColor(Color.White);
            SetUV(new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1));
            BrainMaterial = material;
            AssignFrameShader();
            DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 2, Vertices);
        }


        /// <summary>
        /// In this colored variant no BrainMaterial is assigned, and the single color goes to every
        /// vertex.
        /// </summary>
        public ModelRectangle3D(Vector3 bottom_left, Vector3 top_left, Vector3 top_right, Vector3 bottom_right, Color color)
            : base()
        {
            this.Vertices = new Geometry3D[6];
            SetPosition(bottom_left, top_left, top_right, bottom_right);
            SetColor(color);
            SetUV(new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1));
            AssignFrameShader();
            DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 2, Vertices);
        }

        public void SetUV(Vector2 bottom_left, Vector2 top_left, Vector2 top_right, Vector2 bottom_right)
        {
            Geometry3D[] vertices = (Geometry3D[])Vertices;
            vertices[0].TexCoord1 = bottom_left;
            vertices[1].TexCoord1 = top_left;
            vertices[2].TexCoord1 = top_right;
            // Vertices 2 and 3 repeat a corner, as do vertices 5 and 0, because the two triangles
            // meet along the top-right to bottom-left diagonal.
            vertices[3].TexCoord1 = top_right;
            vertices[4].TexCoord1 = bottom_right;
            vertices[5].TexCoord1 = bottom_left;
        }

        public void SetColor(Color bottom_left, Color top_left, Color top_right, Color bottom_right)
        {
            Geometry3D[] vertices = (Geometry3D[])Vertices;
            vertices[0].Color = bottom_left;
            vertices[1].Color = top_left;
            vertices[2].Color = top_right;
            vertices[3].Color = top_right;
            vertices[4].Color = bottom_right;
            vertices[5].Color = bottom_left;
        }

        public void SetColor(Color color)
        {
            Geometry3D[] vertices = (Geometry3D[])Vertices;
            vertices[0].Color = color;
            vertices[1].Color = color;
            vertices[2].Color = color;
            vertices[3].Color = color;
            vertices[4].Color = color;
            vertices[5].Color = color;
        }

        /// <summary>
        /// Uses the same half-extent layout as the first constructor and rewrites the corners in
        /// place.
        /// </summary>
        public void SetPosition(Vector3 position, float width, float length)
        {
            SetPosition(position + new Vector3(-width, 0, -length), position + new Vector3(-width, 0, length), position + new Vector3(width, 0, length), position + new Vector3(width, 0, -length));
        }

        public void SetPosition(Vector3 bottom_left, Vector3 top_left, Vector3 top_right, Vector3 bottom_right)
        {
            Geometry3D[] vertices = (Geometry3D[])Vertices;
            vertices[0].Position = bottom_left;
            vertices[1].Position = top_left;
            vertices[2].Position = top_right;
            vertices[3].Position = top_right;
            vertices[4].Position = bottom_right;
            vertices[5].Position = bottom_left;
        }

    }
}
