/*
 * Standard 3D geometry for the render manager. It copies the world matrix, color, vertex and index
 * buffers and draw call it inherits into a BrainRenderGeometryItem for the render and shadow
 * passes, binds world matrix and color to shader parameters, and issues the draw call. Static
 * builders assemble helper shapes from vertex arrays: a floor grid, line and rectangle lists,
 * selection box corners and a subdivided rectangle. Each builder creates the geom, fills Vertices
 * and optionally Indices, picks a material, sets DrawCallParams and calls AssignFrameShader last,
 * so the geom handed to the shader manager already has its material and draw call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine.BrainEngine2;
using BrainEngine.Graphics;
using BrainEngine.BrainGraphics.Lighting;


namespace BrainEngine.BrainGraphics
{
    public class Geom3D : Geom
    {
        #region Properties
        /// <summary>
        /// Every Geom3D reports Standard, and so does Plane3D, which does not override it.
        /// </summary>
        public override GeomType GeomType
        {
            get
            {
                return GeomType.Standard;
            }
        }
        #endregion

        #region Constructor
        public Geom3D() 
        {
            // the renderitem is use to hold information about 
            // this geom for when we send it to the render manager.
            mRenderItem = new BrainRenderGeometryItem(false);
            // Builders and Plane3D rely on this instance existing, because they set
            // LightingMaterial.Lit right after construction.
            m_LightingMaterial = new LightingMaterial();
        }

        /// <summary>
        /// Copy constructor: the base copies the shared Geom state, and the clone gets its own new
        /// render item, so filling one geom's item never writes into another's.
        /// </summary>
        public Geom3D(Geom3D clone)
            : base(clone)
        {
            // the renderitem is use to hold information about 
            // this geom for when we send it to the render manager.
            mRenderItem = new BrainRenderGeometryItem(false);
        }

        /// <summary>
        /// Goes through the copy constructor, so the result is a Geom3D with a separate render
        /// item.
        /// </summary>
        public override Geom Clone()
        {
            return new Geom3D(this);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Passes this geom to the shader manager and keeps the returned shader in m_FrameShader;
        /// the builders call it once material and draw call are in place.
        /// </summary>
        public override void AssignFrameShader()
        {
            m_FrameShader = GraphicDevice.ShaderManager.GetShader(this);
        }

        public override void Update(BrainTime time)
        {
            base.Update(time);
        }

        public override Matrix GetWorldMatrix()
        {
            return m_WorldMatrix;
        }

        /// <summary>
        /// Straight-line distance from the world translation to the camera; a geom at the origin
        /// with the camera at (3, 4, 0) is 5 units away.
        /// </summary>
        public override float GetDistanceFromCamera()
        {
            // The camera point is the translation of the inverse view matrix.
            return Vector3.Distance(m_WorldMatrix.Translation, GraphicDevice.ViewInverse.Translation);
        }

        /// <summary>
        /// Reads string tokens until TOKEN_GEOM3D_END. A TOKEN_GEOM_BEGIN token hands the reader to
        /// Geom.Read for the base data, and any other token is just consumed. If the end token
        /// never comes, ReadString throws once the stream runs out.
        /// </summary>
        public override void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            // firt read the object in bin
            string result = null;
            do
            {
                result = reader.ReadString();
                if (result == "TOKEN_GEOM_BEGIN")
                {    
                    base.Read(reader);
                }
            }
            while (result != "TOKEN_GEOM3D_END");
        }

        /// <summary>
        /// Refreshes the geom's own render item, always in slot 0.
        /// </summary>
        internal override void FillRenderBuffer()
        {
            this.FillRenderBuffer(mRenderItem, 0);
        }

        /// <summary>
        /// Shadow variant: fills only transform, color, draw call, buffers, shadow flag and bounds,
        /// leaving the highlight, hue, blending and lighting fields of c as they were, and it does
        /// not reset mRequiresFilling.
        /// </summary>
        internal override void FillShadowBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            c.WorldMatrix = m_WorldMatrix;
            c.Color = m_GeomColor;

            c.DrawCall = m_GeomInfo;
            c.VertexBuffer = m_VertexBuffer;
            c.IndexBuffer = m_IndexBuffer;
            c.ReceiveShadow = m_ReceiveShadow;
            c.AABB = mAABB;
            // Static geometry: no skinning matrices are used.
            c.SkinMatricesUsed = 0;
        }

        /// <summary>
        /// Full fill for the main pass: copies everything FillShadowBuffer does, plus highlight
        /// alpha, hue and the blending flag, then lets the lighting material add its own values.
        /// </summary>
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
            c.SkinMatricesUsed = 0;

            // Lighting values are written last and only when a LightingMaterial exists.
            if (LightingMaterial != null)
            {
                LightingMaterial.PopulateRenderlistItem(c);
            }

            // Reset once c holds the current state of this geom.
            this.mRequiresFilling = false;
        }

        /// <summary>
        /// Walks the shader's semantic list and writes the world matrix and geom color into the
        /// effect parameter at each semantic's Index. Semantics with any other ID are left
        /// untouched here, and an empty array sets nothing.
        /// </summary>
        public void BindMatrices(BrainEffect effect, BrainEffectSemantic[] shader_semantics)
        {
            

            for (int i = 0; i < shader_semantics.Length; i++)
            {
                switch (shader_semantics[i].ID)
                {
                    case BrainEffectSemanticID.WorldMatrix:
                        {
                            effect.Parameters[shader_semantics[i].Index].SetValue(WorldMatrix);
                            break;
                        }
                    case BrainEffectSemanticID.GeomColor:
                        {
                            effect.Parameters[shader_semantics[i].Index].SetValue(this.m_GeomColor);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// World matrix and color are bound first; because the base call runs second, any parameter
        /// it also sets ends up with the base value.
        /// </summary>
        public override void BindParameters(BrainEffect effect, BrainEffectSemantic[] shader_semantics)
        {
            this.BindMatrices(effect, shader_semantics);
            base.BindParameters(effect, shader_semantics);
        }

        public override void Render()
        {
            this.m_GeomInfo.Draw();

        }
        #endregion

        #region BUILTIN SOURCE
        public static Geom3D CreateCylinder(float radius, float height, Color color)
        {
            return null;
        }

        public static Geom3D CreateCircle(Vector3 center, float radius, Color color, bool solid_mode, bool lit)
        {
            return null;
        }

        /// <summary>
        /// Builds a flat grid on the XZ plane at y = 0. It has size lines parallel to X and size
        /// lines parallel to Z, two vertices each, so 4 × size vertices drawn as a non-indexed line
        /// list. Coordinates use integer division, so size 5 gives line ends at -2 and 2 and lines
        /// at -2, -1, 0, 1 and 2.
        /// </summary>
        public static Geom3D CreateLineGrid(int size)
        {   
            int v_size = size;
            int h_size = size;

            // One primitive per line, two vertices per primitive.
            int num_lines = v_size + h_size;
            int num_vertices = num_lines * 2;
            
            int index = 0;
            Color color = new Color(60,60,60);
            VertexFormat.Geometry3D[] verts = new VertexFormat.Geometry3D[num_vertices];

            // vertical lines in th xz
            float x = (-size / 2);
            for (int i = 0; i < v_size; i++)
            {
                // Line from X = -size/2 to size/2 at height 0, placed at Z = x.
                verts[index].Position = new Vector3((-size/2), 0, x);
                verts[index].Color = color;
                index++;
                verts[index].Position = new Vector3((size/2), 0, x);
                verts[index].Color = color;
                index++;

                x += 1;
            }

            // Reset so the second set of lines starts from the same edge.
            x = (-size / 2);

            // horisontal lines in the xz
            for (int i = 0; i < h_size; i++)
            {
                // Line from Z = -size/2 to size/2 at X = x, crossing the first set.
                verts[index].Position = new Vector3(x, 0, (-size/2));
                verts[index].Color = color;
                index++;
                verts[index].Position = new Vector3(x, 0, (size / 2));
                verts[index].Color = color;
                index++;

                x += 1;
            }

            Geom3D c = new Geom3D();
            c.Vertices = verts;
            c.m_Material = GraphicDevice.WhiteMaterial;
            // A LineList with num_lines primitives reads the vertices in consecutive pairs, with
            // no index buffer.
            c.DrawCallParams = new DrawCallParams(PrimitiveType.LineList, num_lines, verts);
            c.AssignFrameShader();

            return c;
        }

        /// <summary>
        /// Turns each rectangle i into two triangles, (lower_left, top_left, top_right) and
        /// (lower_left, top_right, bottom_right): six vertices, all in colors[i]. lower_left sets
        /// the count, and the other four arrays must be at least that long. Three rectangles give
        /// 18 vertices and 6 triangles.
        /// </summary>
        public static Geom3D CreateRectangleList(Vector3[] lower_left, Vector3[] top_left, Vector3[] top_right, Vector3[] bottom_right, Color[] colors)
        {
            Geom3D c = new Geom3D();
            c.Vertices = new VertexFormat.Geometry3D[lower_left.Length*6];

            VertexFormat.Geometry3D[] verts = (VertexFormat.Geometry3D[])c.Vertices;
            for (int i = 0; i < lower_left.Length; i++)
            {
                verts[i*6 + 0].Position = lower_left[i];
                verts[i*6 + 0].Color = colors[i];

                verts[i*6 + 1].Position = top_left[i];
                verts[i*6 + 1].Color = colors[i];

                verts[i*6 + 2].Position = top_right[i];
                verts[i*6 + 2].Color = colors[i];


                // The second triangle reuses the lower-left and top-right corners, sharing the
                // diagonal with the first.
                verts[i*6 + 3].Position = lower_left[i];
                verts[i*6 + 3].Color = colors[i];

                verts[i*6 + 4].Position = top_right[i];
                verts[i*6 + 4].Color = colors[i];

                verts[i*6 + 5].Position = bottom_right[i];
                verts[i*6 + 5].Color = colors[i];

            }

            c.m_Material = GraphicDevice.WhiteMaterial;
            // Three vertices per triangle, so verts.Length / 3 is two primitives per rectangle.
            c.DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, verts.Length/3, verts);

            c.AssignFrameShader();
            return c;
        }

        /// <summary>
        /// Marks the corners of a unit box spanning 0 to 1 in X and Y and 0 to -1 in Z with short
        /// lines along its edges. That is 8 corners × 3 lines × 2 vertices = 48 vertices, drawn as
        /// 24 line primitives.
        /// </summary>
        public static Geom3D CreateLineSelection()
        {
            Geom3D c = new Geom3D();
            c.Vertices = new VertexFormat.Geometry3D[48];

            VertexFormat.Geometry3D[] verts = (VertexFormat.Geometry3D[])c.Vertices;

            Vector3[] corners = new Vector3[8];

            corners[0] = new Vector3(0.0f, 0.0f, 0.0f);
            corners[1] = new Vector3(0.0f, 0.0f, -1.0f);
            corners[2] = new Vector3(1.0f, 0.0f, -1.0f);
            corners[3] = new Vector3(1.0f, 0.0f, 0.0f);
            // The top four corners are the bottom four raised one unit in Y.
            for (int i = 0; i < 4; i++)
                corners[i + 4] = corners[i] + Vector3.Up;

            float width = 0.25f;

            // Three lines from each corner of the unit box, along its edges toward the inside.
            for (int i = 0; i < 8; i++)
            {
                // Direction from the corner toward the box center (0.5, 0.5, -0.5), scaled so each
                // component is ±width. For corner (0, 0, 0) it is (0.25, 0.25, -0.25), so each
                // line reaches a quarter of the way along its edge.
                Vector3 inward = (new Vector3(0.5f, 0.5f, -0.5f) - corners[i]) * 2 * width;
                verts[i * 6 + 0].Position = corners[i];
                verts[i * 6 + 1].Position = corners[i] + new Vector3(inward.X, 0, 0);
                verts[i * 6 + 2].Position = corners[i];
                verts[i * 6 + 3].Position = corners[i] + new Vector3(0, inward.Y, 0);
                verts[i * 6 + 4].Position = corners[i];
                verts[i * 6 + 5].Position = corners[i] + new Vector3(0, 0, inward.Z);
            }

            c.m_Material = GraphicDevice.WhiteMaterial;
            c.DrawCallParams = new DrawCallParams(PrimitiveType.LineList, 24, verts);
            c.AssignFrameShader();

            return c;
        }

        /// <summary>
        /// One colored line per start point. start_points sets the count, and end_points and colors
        /// must be at least that long. Vertices are stored in pairs, so the line list draws
        /// Vertices.Length / 2 lines.
        /// </summary>
        public static Geom3D CreateLineList(Vector3[] start_points, Vector3[] end_points, Color[] colors)
        {
            Geom3D c = new Geom3D();
            c.Vertices = new VertexFormat.Geometry3D[start_points.Length * 2];

            VertexFormat.Geometry3D[] verts = (VertexFormat.Geometry3D[])c.Vertices;
            for (int i = 0; i < start_points.Length; i++)
            {
                verts[i*2 + 0].Position = start_points[i];
                verts[i*2 + 0].Color = colors[i];
                verts[i*2 + 1].Position = end_points[i];
                verts[i*2 + 1].Color = colors[i];          
            }

            c.m_Material = GraphicDevice.WhiteMaterial;
            c.DrawCallParams = new DrawCallParams(PrimitiveType.LineList, c.Vertices.Length/2, verts);
            c.AssignFrameShader();

            return c;
        }

        /// <summary>
        /// Builds a square of side size centered on the origin in the XZ plane, with upward
        /// normals. It is split into (1 + subdivision)² cells over a (2 + subdivision)² vertex
        /// grid. With subdivision 2 that is a 4 × 4 grid: 16 vertices, 9 cells, 54 indices and 18
        /// triangles.
        /// </summary>
        public static Geom3D CreateRectangle(float size, int subdivision, BrainMaterial material, Color color)
        {
            Geom3D c = new Geom3D();

            int num_squares = 1 + subdivision;
            int dim = 2 + subdivision;

            c.Vertices = new VertexFormat.Geometry3D[dim*dim];
            VertexFormat.Geometry3D[] verts = (VertexFormat.Geometry3D[])c.Vertices;

            int index = 0;

            // Spacing between grid columns and rows; the u and v steps split the texture range 0
            // to 1 the same way.
            float x_pos = (size / (dim - 1));
            float u_coord = 1.0f / (dim-1);
            float v_coord = 1.0f / (dim - 1);
            float temp_u = 0.0f;
            float temp_v = 1.0f;

            for (int v = 0; v < dim; v++)
            {
                for (int h = 0; h < dim; h++)
                {
                    // Column h lands at X = h × step - size/2 and row v at Z = size/2 - v × step,
                    // so the first row is at +Z and the last at -Z.
                    verts[index].Position = new Vector3(h * x_pos, 0, v * (-x_pos));
                    verts[index].Position.X = verts[index].Position.X - (size/2);
                    verts[index].Position.Z = verts[index].Position.Z + (size/2);
                    verts[index].Color = color;
                    verts[index].Normal = new Vector3(0, 1, 0);

                    if (h == dim - 1)
                    {
                        verts[index].TexCoord1.X = 1.0f;
                    }
                    if (v == dim - 1)
                    {
                        verts[index].TexCoord1.Y = 0.0f;
                    }
                
                    // u runs from 0 to 1 across a row, and v runs from 1 on the first row down to
                    // 0 on the last.
                    verts[index].TexCoord1 = new Vector2(temp_u, temp_v);
                    temp_u += u_coord;
                    index++;
                }

                // Start the next row back at u = 0 and one v step lower.
                temp_u = 0.0f;
                temp_v -= v_coord;
            }

            

            // Six indices per cell, for two triangles.
            c.Indices = new int[num_squares*num_squares*6];

            int[] indices = (int[])c.Indices;
            int index2 = 0;
            for (int v = 0; v < num_squares; v++)
            {
                for (int h = 0; h < num_squares; h++)
                {
                    // Cell (h, v) uses vertex h + v × dim, its right neighbour, and the two
                    // vertices one row further on (+dim). With dim 2 the single cell gives
                    // triangles (0, 3, 2) and (0, 1, 3).
                    indices[index2] = h + (v * dim);
                    index2++;
                    indices[index2] = ((h + dim) + 1) + (v * dim);
                    index2++;
                    indices[index2] = (h + dim) + (v * dim);
                    index2++;

                    indices[index2] = (h + (v * dim));
                    index2++;
                    indices[index2] = (h + 1) + (v * dim);
                    index2++;
                    indices[index2] = ((h + dim) + 1) + (v * dim);
                    index2++;
                }
            }

            // A null material falls back to the engine's white material.
            if (material == null)
            {
                c.m_Material = GraphicDevice.WhiteMaterial;
            }
            else
            {
                c.BrainMaterial = material;
            }

            // The rectangle is drawn unlit.
            c.LightingMaterial.Lit = false;
            // Indexed triangle list with two triangles per cell.
            c.DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 0, num_squares*num_squares*2, indices, verts);

            c.AssignFrameShader();

            return c;
        }
        #endregion
    }
}
