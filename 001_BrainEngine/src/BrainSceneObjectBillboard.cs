/*
 * Draws a fixed number of camera-facing quads as one unlit, dynamic triangle list that neither
 * casts nor receives shadows. When the object is not culled, Update moves each billboard's
 * position by the world matrix. It then asks Billboard.TransformToBillboard for the four corners
 * and writes two triangles per billboard into a shared vertex array, which it hands to the
 * GeomBillboard with a refill flag. The geometry joins the renderer's data buffers on insertion
 * into the scene and leaves on removal; m_IsOnRenderer keeps each from happening twice. Culling
 * tests one box that encloses every billboard.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BrainEngine.BrainGraphics;
using BrainEngine.Graphics;
using static BrainEngine.BrainGraphics.VertexFormat;

namespace BrainEngine
{
    public class BrainSceneObjectBillboard : BrainSceneObject
    {
        /// <summary>
        /// Six vertices per billboard, sized once in the constructor, so the billboard count is
        /// fixed for the object's life.
        /// </summary>
        Geometry3D[] mVertices;
        Billboard[] m_Billboards;
        GeomBillboard m_Geom;

        /// <summary>
        /// Scratch corners, reused for every billboard in Update.
        /// </summary>
        Vector3[] mPositions = new Vector3[4];

        Matrix m_WorldMatrix = Matrix.Identity;

        public Billboard[] Billboards { get { return m_Billboards; } }
        public Matrix WorldMatrix { get { return m_WorldMatrix; } set { m_WorldMatrix = value; } }

        public BrainSceneObjectBillboard(BrainMaterial material, int billboardcount)
            : base(BrainSceneObjectType.Billboard)
        {
            mVertices = new Geometry3D[billboardcount * 6];
            m_Billboards = new Billboard[billboardcount];

            m_Geom = new GeomBillboard();

            m_Geom.LightingMaterial.Lit = false;
            m_Geom.BrainMaterial = material;

            m_DynamicObject = true;
            this.SetReceiveShadow(false);
            this.SetCastShadow(false);
            this.SetSpecialObject(true);
        }

        public override void OnInsertToScene()
        {
            base.OnInsertToScene();

            // The guard keeps a second insertion from adding the geometry to the renderer twice.
            if (!m_IsOnRenderer)
            {
                m_Geom.AssignFrameShader();
                GraphicDevice.Renderer.DataBuffers.Add(m_Geom);
            }

            m_IsOnRenderer = true;
        }

        public override void OnRemoveFromScene()
        {
            base.OnRemoveFromScene();

            if (m_IsOnRenderer)
            {
                GraphicDevice.Renderer.DataBuffers.Remove(m_Geom);
            }

            m_IsOnRenderer = false;
        }

        public override void SetSpecialObject(bool enabled)
        {
            m_Geom.SpecialObject = enabled;
        }

        public override void SetWorldMatrix(Matrix matrix)
        {
            m_WorldMatrix = matrix;
        }

        public override void Show()
        {
            m_Geom.Enabled = true;
            base.Show();
        }

        public override void Hide()
        {
            m_Geom.Enabled = false;
            base.Hide();
        }

        public override void Update(BrainTime time)
        {
            // When culled, the geometry is flagged and the vertices keep their previous contents.
            m_Geom.Culled = Culled;

            if (!Culled)
            {
                for (int index = 0; index < m_Billboards.Length; index++)
                {
                    // 1.reorient point to WorldMatrix
                    Vector3 position = Vector3.Transform(m_Billboards[index].Position, m_WorldMatrix);
                    // 2.make the billboard at this position
                    Billboard.TransformToBillboard(position, m_Billboards[index].Width, m_Billboards[index].Height, m_Billboards[index].ScreenAlignment,
                                                    out mPositions[0], out mPositions[1], out mPositions[2], out mPositions[3]);
                    // 3.Put the vertices in the Vertex buffer
                    mVertices[index * 6 + 0].Position = mPositions[0];
                    mVertices[index * 6 + 0].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 0].TexCoord1 = new Vector2(0, 1);

                    // Vertices are written out of index order: the first triangle uses corners 0,
                    // 2, 1 and the second 0, 3, 2, so the two share the 0–2 diagonal. Corner 0
                    // maps to texture (0,1), 1 to (0,0), 2 to (1,0) and 3 to (1,1).
                    mVertices[index * 6 + 2].Position = mPositions[1];
                    mVertices[index * 6 + 2].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 2].TexCoord1 = new Vector2(0, 0);

                    mVertices[index * 6 + 1].Position = mPositions[2];
                    mVertices[index * 6 + 1].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 1].TexCoord1 = new Vector2(1, 0);

                    mVertices[index * 6 + 3].Position = mPositions[0];
                    mVertices[index * 6 + 3].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 3].TexCoord1 = new Vector2(0, 1);

                    mVertices[index * 6 + 5].Position = mPositions[2];
                    mVertices[index * 6 + 5].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 5].TexCoord1 = new Vector2(1, 0);

                    mVertices[index * 6 + 4].Position = mPositions[3];
                    mVertices[index * 6 + 4].Color = m_Billboards[index].Color;
                    mVertices[index * 6 + 4].TexCoord1 = new Vector2(1, 1);

                }
                // The primitive count is two triangles per billboard.
                m_Geom.DrawCallParams = new DrawCallParams(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, m_Billboards.Length * 2, mVertices);
                m_Geom.RequiresFilling = true;
            }
        }

        /// <summary>
        /// The box around every billboard's world position, grown by its larger side (the quad
        /// turns with the camera and may hang off its position) and by the bias on every side;
        /// true when it lies fully outside the frustum. With no billboards nothing is culled.
        /// </summary>
        public override bool CullTest(ref BrainFrustum frustum, float bias)
        {
            if (m_Billboards.Length == 0)
                return false;
            Vector3 tMin = new Vector3(float.MaxValue);
            Vector3 tMax = new Vector3(float.MinValue);
            for (int index = 0; index < m_Billboards.Length; index++)
            {
                Vector3 position = Vector3.Transform(m_Billboards[index].Position, m_WorldMatrix);
                // A 2 by 3 billboard with no bias reaches 3 units each way from its position,
                // which covers the quad whichever way it turns.
                float extent = System.Math.Max(m_Billboards[index].Width, m_Billboards[index].Height) + bias;
                tMin = Vector3.Min(tMin, position - new Vector3(extent));
                tMax = Vector3.Max(tMax, position + new Vector3(extent));
            }
            // Only a box fully outside the frustum is culled; a box that overlaps the frustum
            // stays visible.
            return frustum.Contains(new BoundingBox(tMin, tMax)) == ContainmentType.Disjoint;
        }

        public override bool CullTest(ref BrainFrustum frustum)
        {
            // The plain test uses no bias.
            return CullTest(ref frustum, 0.0f);
        }

        public override void Cull(ref BrainFrustum frustum, CullPass pass)
        {
            switch (pass)
            {
                case CullPass.Scene:
                    Culled = CullTest(ref frustum, 0.0f);
                    break;
                case CullPass.Shadow:
                    // The shadow pass grows the box by 2 units on every side before testing it
                    // against the shadow camera's frustum.
                    mShadowCameraCulled = CullTest(ref frustum, 2.0f);
                    break;
            }
        }
    }
}
