/*
 * Defines a geometry type that is positioned by a plain world matrix and drawn with the unlit
 * Geometry3D shader. Static factories build debug grids, line lists, rectangle lists and
 * subdivided flat rectangles as in-memory Geometry3D vertex arrays. Each factory sets a matching
 * DrawCallParams and calls AssignFrameShader last. At render time, FillRenderBuffer copies the
 * world matrix, colour, draw call, buffers and flags into a BrainRenderGeometryItem and clears
 * mRequiresFilling. BindParameters pushes the world matrix and colour before the base binding, and
 * Render issues the stored draw call.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine;
using static BrainEngine.BrainGraphics.VertexFormat;
using BrainEngine.Common;
using BrainEngine.Physics;
using BrainEngine.BrainGraphics.Lighting;

namespace BrainEngine.BrainGraphics
{
    public class GeomBillboard : Geom
    {
        public override GeomType GeomType
        {
            get
            {
                return GeomType.Billboard;
            }
        }

        public Matrix WorldMatrix
        {
            get { return m_WorldMatrix; }
            set { m_WorldMatrix = value; }
        }
        /// <summary>
        /// Stays identity until set, so vertices are drawn at their own coordinates and camera
        /// distance is measured from the origin.
        /// </summary>
        private Matrix m_WorldMatrix = Matrix.Identity;

        public GeomBillboard()
        {
            // Each instance owns a render item, which FillRenderBuffer writes into by default.
            mRenderItem = new BrainRenderGeometryItem(false);

            m_LightingMaterial = new LightingMaterial();
        }

        public GeomBillboard(GeomBillboard clone)
            : base(clone)
        {
            // A clone gets its own render item, so filling the clone does not touch the source's
            // item.
            mRenderItem = new BrainRenderGeometryItem(false);
            m_WorldMatrix = clone.m_WorldMatrix;
        }

        public override Geom Clone()
        {
            return new GeomBillboard(this);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void AssignFrameShader()
        {
            // Always picks the unlit Geometry3D shader; the factories call this after setting
            // vertices and the draw call.
            m_FrameShader = GraphicDevice.ShaderManager.GetShader(ShaderList.Geometry3D_NoLights);
        }

        public override void Update(BrainTime time)
        {
            base.Update(time);
        }

        public override float GetDistanceFromCamera()
        {
            // Camera position is the translation of the inverse view matrix. Only the world matrix
            // translation counts, not the vertex extents.
            return Vector3.Distance(m_WorldMatrix.Translation, GraphicDevice.ViewInverse.Translation);
        }

        /// <summary>
        /// Write to the geom fill buffer.
        /// </summary>
        internal override void FillRenderBuffer()
        {
            // The default path fills this geom's own render item at buffer index 0.
            FillRenderBuffer(mRenderItem, 0);
        }

        /// <summary>
        /// Write to the geom fill buffer.
        /// </summary>
        internal override void FillShadowBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            // Shadow rendering reuses the same field copy, targeting the caller's item.
            FillRenderBuffer(c, buffer_index);
        }

        internal override void FillRenderBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            c.WorldMatrix = m_WorldMatrix;
            c.Color = m_GeomColor;
            c.DrawCall = m_GeomInfo;
            c.VertexBuffer = m_VertexBuffer;
            c.IndexBuffer = m_IndexBuffer;
            c.ReceiveShadow = m_ReceiveShadow;

            c.HighlightColorAlpha = HighlightColorAlpha;
            c.HueColor = HueColor;

            c.ImprovedAlphaBlending = m_ImprovedAlphaBlending;

            c.AABB = mAABB;
            // This geom has no skinning, so no skin matrices are passed on.
            c.SkinMatricesUsed = 0;
            // Cleared once the item is current, so the geom is not refilled until something sets
            // the flag again.
            mRequiresFilling = false;
        }


        /// <summary>
        /// Read this object from file.
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            // Reads string tokens until TOKEN_GEOM3D_END. A TOKEN_GEOM_BEGIN hands the following
            // data to the base reader, and any other token is skipped.
            String token = null;
            do
            {
                token = reader.ReadString();
                if (token == "TOKEN_GEOM_BEGIN")
                {
                    base.Read(reader);
                }
            } while (token != "TOKEN_GEOM3D_END");
        }

        /// <summary>
        /// Bind matrices in shader.
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="shader_semantics"></param>
        public void BindMatrices(BrainEffect effect,
            BrainEffectSemantic[] shader_semantics)
        {
            // Only the WorldMatrix and GeomColor semantics are set here; other semantics are left
            // for the base binding.
            for (int i = 0; i < shader_semantics.Length; i++)
            {
                switch (shader_semantics[i].ID)
                {
                    case BrainEffectSemanticID.WorldMatrix:
                        effect.Parameters[shader_semantics[i].Index].SetValue(WorldMatrix);
                        break;
                    case BrainEffectSemanticID.GeomColor:
                        effect.Parameters[shader_semantics[i].Index].SetValue(m_GeomColor);
                        break;
                }
            }
        }

        /// <summary>
        /// Bind color in shader.
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="shader_semantics"></param>
        public override void BindParameters(BrainEffect effect,
            BrainEffectSemantic[] shader_semantics)
        {
            // Matrix and colour are bound first, then the base binding runs over the same
            // semantics.
            BindMatrices(effect, shader_semantics);
            base.BindParameters(effect, shader_semantics);
        }

        /// <summary>
        /// XNA Rendering loop call.
        /// </summary>
        public override void Render()
        {
            // DrawCallParams decides the draw method. The factories here that build geometry keep
            // vertices in memory, so the draw goes through DrawUserPrimitives or
            // DrawUserIndexedPrimitives.
            m_GeomInfo.Draw();
        }

        /// <summary>
        /// Create a cylinder.
        /// </summary>
        /// <param name="radius">Radius of cylinder.</param>
        /// <param name="height">Height of cylinder.</param>
        /// <param name="color">Color of cylinder.</param>
        public static GeomBillboard CreateCylinder(float radius, float height,Color color)
        {
            return null;
        }

        /// <summary>
        /// Create a circle.
        /// </summary>
        /// <param name="center">Center of circle.</param>
        /// <param name="radius">Radius of circle</param>
        /// <param name="color">Color of circle.</param>
        /// <param name="solid_mode">Draw as a solid shape.</param>
        public static GeomBillboard CreateCircle(Vector3 center, float radius, Color color,
            bool solid_mode,bool lit)
        {
            return null;
        }

        /// <summary>
        /// Create a 3d grid for debugging purposes.
        /// </summary>
        public static GeomBillboard CreateLineGrid(int size)
        {
            // One line per row and per column, with two vertices per line; for example, size 4
            // gives 8 lines and 16 vertices.
            int lines_x = size;
            int lines_z = size;

            int line_count = lines_x + lines_z;

            int num_vertices = line_count * 2;

            int index = 0;

            Color grid_color = new Color(60, 60, 60);

            Geometry3D[] vertices = new Geometry3D[num_vertices];

            // size / 2 is integer division, so size 5 gives -2. Lines start there and step by 1,
            // so size 4 places lines at -2, -1, 0 and 1, with endpoints at plus and minus 2.
            float d = -size / 2;
            for (int i = 0; i < lines_z; i++)
            {
                vertices[index].Position = new Vector3(-size / 2, 0, d);
                vertices[index].Color = grid_color;
                index++;

                vertices[index].Position = new Vector3(size / 2, 0, d);
                vertices[index].Color = grid_color;
                index++;

                d += 1;
            }

            d = -size / 2;
            for (int i = 0; i < lines_x; i++)
            {
                vertices[index].Position = new Vector3(d, 0, -size / 2);
                vertices[index].Color = grid_color;
                index++;

                vertices[index].Position = new Vector3(d, 0, size / 2);
                vertices[index].Color = grid_color;
                index++;

                d += 1;
            }

            GeomBillboard geom = new GeomBillboard();
            geom.Vertices = vertices;
            // LineList takes one primitive per line, and line_count equals the number of lines
            // (half the vertex count).
            geom.DrawCallParams =
                new DrawCallParams(Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList, line_count, vertices);
            geom.AssignFrameShader();
            return geom;

        }

        /// <summary>
        /// Create a list of rectangles.
        /// </summary>
        /// <param name="colors">color of each rectangle</param>
        public static GeomBillboard CreateRectangleList(Vector3[] lower_left, Vector3[] top_left,
            Vector3[] top_right, Vector3[] bottom_right, Color[] colors)
        {
            GeomBillboard geom = new GeomBillboard();

            // Six vertices per rectangle form two independent triangles with no index buffer.
            geom.Vertices = new Geometry3D[lower_left.Length * 6];
            Geometry3D[] vertices = (Geometry3D[])geom.Vertices;

            for (int i = 0; i < lower_left.Length; i++)
            {
                // The first triangle is lower_left, top_left, top_right; the second repeats
                // lower_left and top_right and closes with bottom_right. Every input array must be
                // at least as long as lower_left.
                vertices[i * 6].Position = lower_left[i];
                vertices[i * 6].Color = colors[i];
                vertices[i * 6 + 1].Position = top_left[i];
                vertices[i * 6 + 1].Color = colors[i];
               
                vertices[i * 6 + 2].Position = top_right[i];
                vertices[i * 6 + 2].Color = colors[i];

                vertices[i * 6 + 3].Position = lower_left[i];
                vertices[i * 6 + 3].Color = colors[i];

                vertices[i * 6 + 4].Position = top_right[i];
                   vertices[i * 6 + 4].Color = colors[i];

                vertices[i * 6 + 5].Position = bottom_right[i];
                   vertices[i * 6 + 5].Color = colors[i];
            }

            geom.m_Material = new BrainEngine.Graphics.BrainMaterial();
            // Three vertices per triangle gives two primitives per rectangle.
            geom.DrawCallParams = new DrawCallParams(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList,
                   vertices.Length / 3, vertices);
            geom.AssignFrameShader();
            return geom;
        }

        public static GeomBillboard CreateLineList(Vector3[] start_points, Vector3[] end_points, Color[] colors)
        {
            GeomBillboard geom = new GeomBillboard();

            // Two vertices per segment, with both ends coloured colors[i].
            geom.Vertices = new Geometry3D[start_points.Length * 2];
            Geometry3D[] vertices = (Geometry3D[])geom.Vertices;

            for (int i = 0; i < start_points.Length; i++)
            {
                vertices[i * 2].Position = start_points[i];
                vertices[i * 2].Color = colors[i];
                vertices[i * 2 + 1].Position = end_points[i];
                vertices[i * 2 + 1].Color = colors[i];
            }

            geom.m_Material = new BrainEngine.Graphics.BrainMaterial();
            // One primitive per vertex pair, so the count equals start_points.Length.
            geom.DrawCallParams = new DrawCallParams(Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList,
                   geom.Vertices.Length / 2, vertices);
            geom.AssignFrameShader();
            return geom;
        }

        /// <summary>
        /// Create rectangle.
        /// </summary>
        /// <param name="width">x direction length</param>
        /// <param name="height">y direction length</param>
        /// <param name="subdivision">number of subdivisions</param>
        /// <param name="material">xna material</param>
        /// <param name="color">geometry color (smooth interpolated from vertices)</param>
        public static GeomBillboard CreateRectangle(float width, float height, int subdivision,
            Graphics.BrainMaterial material, Color color)
        {
            GeomBillboard geom = new GeomBillboard();

            // The grid has (subdivision + 2) vertices per side, so subdivision 1 gives 3 by 3 = 9
            // vertices.
            int subdivision_count_x = 2 + subdivision;
            int subdivision_count_y = 2 + subdivision;
            int vertex_count = subdivision_count_x * subdivision_count_y;

            geom.Vertices = new Geometry3D[vertex_count];
            Geometry3D[] vertices = (Geometry3D[])geom.Vertices;

            // Spacing between vertices: with subdivision 1 and width 10 the step is 5, so X runs
            // from 0 to 10 from the local origin.
            float step_x = width / (subdivision + 1);
            float step_z = height / (subdivision + 1);

            // Texture coordinates run from 0 to 1 across the grid, in steps of 0.5 for subdivision
            // 1.
            float step_tex_x = 1.0f / (subdivision_count_x - 1);
            float step_tex_y = 1.0f / (subdivision_count_y - 1);

            for (int x = 0; x < subdivision_count_y; x++)
            {
                for (int z = 0; z < subdivision_count_x; z++)
                {
                    // Row x lies along Z and column z along X. The index uses the row length,
                    // which is the same in both directions.
                    vertices[x * subdivision_count_y + z].Position = new Vector3((z) * step_x, 0, (x) * step_z);
                    vertices[x * subdivision_count_y + z].TexCoord1 = new Vector2((z) * step_tex_x,
                        (x) * step_tex_y);
                    vertices[x * subdivision_count_y + z].Color = color;
                    vertices[x * subdivision_count_y + z].Normal = new Vector3(0, 1, 0);
                }
            }

            // A null material gets a fresh default BrainMaterial; otherwise the given one is
            // assigned through the BrainMaterial property.
            if (material == null)
                geom.m_Material = new BrainEngine.Graphics.BrainMaterial();
            else
                geom.BrainMaterial = material;

            // Two triangles per square, wound counter-clockwise seen from +Y as the rows run toward +Z.
            int num_squares = subdivision + 1;
            int[] indices = new int[num_squares * num_squares * 6];
            int index = 0;
            for (int x = 0; x < num_squares; x++)
            {
                for (int z = 0; z < num_squares; z++)
                {
                    // corner is the square's first vertex. For subdivision 1, x 1 and z 0, corner
                    // is 3 and the square uses vertices 3, 6, 7 and 4.
                    int corner = x * subdivision_count_x + z;
                    indices[index++] = corner;
                    indices[index++] = corner + subdivision_count_x;
                    indices[index++] = corner + subdivision_count_x + 1;
                    indices[index++] = corner;
                    indices[index++] = corner + subdivision_count_x + 1;
                    indices[index++] = corner + 1;
                }
            }
            geom.Indices = indices;

            // This is an IndexedMemory draw with two triangles per square, so subdivision 1 gives
            // 4 squares, 24 indices and 8 primitives.
            geom.DrawCallParams = new DrawCallParams(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList,
                0, num_squares * num_squares * 2, indices, vertices);
            geom.AssignFrameShader();
            return geom;
        }
    }
}
