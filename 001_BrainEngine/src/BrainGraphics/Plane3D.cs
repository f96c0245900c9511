/*
 * Builds a flat, unlit plane on the XZ plane at y = 0 as an indexed triangle list, with a fixed
 * grid of m_Density cells per side. Unlike Geom3D.CreateRectangle it is not centered: it starts at
 * the origin and runs width along +X and height along -Z, with texture coordinates spanning 0 to 1
 * over the whole plane. The constructor sizes the arrays, fills vertices then indices, and
 * replaces the draw call with one built from them. Only after that does it set the material and
 * the frame shader.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.BrainEngine2;

namespace BrainEngine.BrainGraphics
{
    //plane 3d using relative uv coords
    public class Plane3D : Geom3D
    {
        #region Variables
        private float m_Width = 32;
        private float m_Length = 32;

        /// <summary>
        /// Cells per side; 8 gives a 9 × 9 vertex grid.
        /// </summary>
        private int m_Density = 8;
        #endregion

        #region Constructor
        public Plane3D(float width, float height, BrainEngine.Graphics.BrainMaterial material)
        {
            m_Width = width;
            m_Length = height;

            int dim = 1 + m_Density;
            int h_size = m_Density + 1;
            int v_size = m_Density + 1;

            // With density 8: 81 vertices and 8 × 2 × 8 = 128 triangles, so 384 indices below.
            m_GeomInfo.VertexCount = h_size * v_size;
            m_GeomInfo.PrimCount = (h_size - 1) * 2 * (v_size - 1);

            m_GeomInfo.VertexCount = h_size * v_size;
            m_GeomInfo.PrimCount = (h_size - 1) * 2 * (v_size - 1);
            m_GeomInfo.Type = PrimitiveType.TriangleList;

            m_Vertices = new BrainEngine.BrainGraphics.VertexFormat.Geometry3D[m_GeomInfo.VertexCount];
            m_Indices = new Int32[m_GeomInfo.PrimCount * 3];

            BrainEngine.BrainGraphics.VertexFormat.Geometry3D[] verts = (BrainEngine.BrainGraphics.VertexFormat.Geometry3D[])this.m_Vertices;
            int index = 0;

            // Spacing along X comes from the width, along Z from the height.
            float x_pos = (m_Width / (dim - 1));
            float u_coord = 1.0f / (dim - 1);
            float v_coord = 1.0f / (dim - 1);
            float temp_u = 0.0f;
            float temp_v = 1.0f;

            Vector3 postion_max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 positive_min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            h_size = dim;
            v_size = dim;
            for (int v = 0; v < dim; v++)
            {
                for (int h = 0; h < dim; h++)
                {
                    // Vertex (h, v) sits at (h × width/8, 0, -v × height/8); width 32 puts a
                    // column every 4 units from 0 to 32.
                    verts[index].Position = new Vector3(h * x_pos, 0, v * (-m_Length / (dim - 1)));
                    verts[index].Color = Color.White;
                    verts[index].Normal = new Vector3(0, 1, 0);

                    if (h == dim - 1)
                    {
                        verts[index].TexCoord1.X = 1.0f;
                    }

                    if (v == dim - 1)
                    {
                        verts[index].TexCoord1.Y = 0.0f;
                    }

                    // u grows by 1/8 along each row, and v drops by 1/8 per row, from 1 on the
                    // first row to 0 on the last.
                    verts[index].TexCoord1 = new Vector2(temp_u, temp_v);
                    temp_u += u_coord;


                    postion_max.X = Math.Max(postion_max.X, verts[index].Position.X);
                    postion_max.Y = Math.Max(postion_max.Y, verts[index].Position.Y);
                    postion_max.Z = Math.Max(postion_max.Z, verts[index].Position.Z);

                    positive_min.X = Math.Min(positive_min.X, verts[index].Position.X);
                    positive_min.Y = Math.Min(positive_min.Y, verts[index].Position.Y);
                    positive_min.Z = Math.Min(positive_min.Z, verts[index].Position.Z);

                    index++;
                }

                temp_u = 0.0f;
                temp_v -= v_coord;
            }

            m_Vertices = verts;

            Int32[] indices = (Int32[])this.Indices;
            int index2 = 0;
            for (int v = 0; v < m_Density; v++)
            {
                for (int h = 0; h < m_Density; h++)
                {
                    // Two triangles per cell with a row stride of h_size (9), counter-clockwise
                    // seen from +Y as the rows run toward -Z.
                    indices[index2] = h + (v * h_size);
                    index2++;
                    indices[index2] = h + h_size + 1 + (v * h_size);
                    index2++;
                    indices[index2] = h + h_size + (v * h_size);
                    index2++;

                    indices[index2] = h + (v * h_size);
                    index2++;
                    indices[index2] = h + 1 + (v * h_size);
                    index2++;
                    indices[index2] = h + h_size + 1 + (v * h_size);
                    index2++;
                }
            }

            // PrimCount is read from the old draw call before the new one replaces it, carrying
            // the 128 triangles over.
            this.m_GeomInfo = new DrawCallParams(PrimitiveType.TriangleList, 0, m_GeomInfo.PrimCount, indices, verts);
            // m_LightingMaterial was created by the implicit Geom3D() base constructor, so it is
            // set here without a null check.
            this.m_LightingMaterial.Lit = false;
            this.BrainMaterial = material;
            // Assigned last so the shader manager sees the final material and draw call.
            this.AssignFrameShader();
        }
        #endregion
    }
}
