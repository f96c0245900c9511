/*
 * Loads a mesh model from a token stream and keeps it ready for drawing, culling and ray picking.
 * Read puts the indices and vertices into GPU buffers. It also keeps CPU copies of the positions
 * and indices, works out a bounding box and sphere, and links each geom to the shared buffers and
 * to its material by name. OnDeserialized rebuilds the same buffers from CPU arrays instead.
 * Update runs the skin animator and pushes colour, culling flags and skin matrices into every
 * geom. UpdateSubmodelProperties hands the geoms the combined helper, world and cloned matrix.
 * Cull sets the culled flags that the next Update reads and then resets, so culling must run
 * between updates.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using BrainEngine.Physics;
using BrainEngine.BrainGraphics;
using static BrainEngine.BrainGraphics.VertexFormat;
using BrainEngine.Graphics;
using BrainEngine.BrainAnimation;
using System.Collections.Generic;
#endregion

namespace BrainEngine
{
    public class BrainSceneObjectModel : BrainSceneObject
    {
        #region Static Variables
        /// <summary>
        /// Fixed rotation built from yaw 90°, pitch -90° and roll 0, with angles converted to
        /// radians; it is shared by all instances.
        /// </summary>
        public static Matrix ColladaModelRotation = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(90),
                                                                                  MathHelper.ToRadians(-90),
                                                                                  0.0f);
        #endregion
        #region Member Variables
        /// <summary>
        /// Holds the bounding-box data used by culling and picking; when it is null, CullTest,
        /// Intersects and GetTransformedBoundingBoxCorners do nothing useful.
        /// </summary>
        private BrainGeometryInfo m_GeometryBody;
        /// <summary>
        /// Local-space sphere around the vertices, filled by Read; Intersects uses it when it is
        /// not picking by triangles.
        /// </summary>
        private BoundingSphere mBoundingSphere;
        private BoundingBox mBoundingBox;
        /// <summary>
        /// The eight local box corners, filled only for standard (Geometry3D) vertices; the clone
        /// constructor copies them element by element rather than sharing the array.
        /// </summary>
        private Vector3[] mBoundingBoxCorners = new Vector3[8];
        private SkinAnimator m_Animator;
        private Skin m_Skin;
        protected BrainMaterial[] m_Materials;
        protected Geom[] m_Geoms;
        /// <summary>
        /// Holds either M2SkinnedFormat[] or Geometry3D[]; the VerticesSkinned and VerticesStandard
        /// properties tell the two apart by element type. Read sets it to null after uploading.
        /// </summary>
        protected Array m_Vertices;
        /// <summary>
        /// CPU copy of every vertex position, kept for picking and for CloneTransform after the
        /// vertex data lives only in the GPU buffer.
        /// </summary>
        private Vector3[] mVertexPositions;
        protected UInt16[] m_Indices;
        /// <summary>
        /// Extra transform built up by CloneTransform; it is applied last in the matrix chain used
        /// for geoms and picking.
        /// </summary>
        protected Matrix m_ClonedMatrix = Matrix.Identity;
        protected Matrix m_WorldMatrix = Matrix.Identity;
        protected Matrix m_HelperTransformMatrix = Matrix.Identity;
        private IndexBuffer m_IndexBuffer;
        private VertexBuffer m_VertexBuffer;
        /// <summary>
        /// Default tint is opaque white, (1, 1, 1, 1), built from the byte channels divided by 255.
        /// </summary>
        private Vector4 m_Color = new Vector4(Microsoft.Xna.Framework.Graphics.Color.White.R / 255.0f, 
                                              Microsoft.Xna.Framework.Graphics.Color.White.G / 255.0f, 
                                              Microsoft.Xna.Framework.Graphics.Color.White.B / 255.0f, 1.0f);
        /// <summary>
        /// Scratch array reused by every call to GetTransformedBoundingBoxCorners, so callers get
        /// the same array instance each time.
        /// </summary>
        private Vector3[] mTransformedBoundingBoxCorners = new Vector3[8];
        private Int32 mGeometryDataIndex;
        #endregion

        #region Member Properties
        public BrainGeometryInfo GeometryBody
        {
            get { return m_GeometryBody; }
            set { m_GeometryBody = value; }
        }

        /// <summary>
        /// A model counts as skinned exactly when a Skin is set; it does not depend on the vertex
        /// format.
        /// </summary>
        public override bool IsSkinned
        {
            get 
            {
                if (m_Skin != null)
                    return true;

                return false; 
            }
        }

        public BrainAnimation.SkinAnimator Animator
        {
            get { return m_Animator; }
            set { m_Animator = value; }
        }

        public BrainAnimation.Skin Skin
        {
            get { return m_Skin; }
            set { m_Skin = value; }
        }

        public BrainMaterial[] Materials
        {
            get { return m_Materials; }
            set { m_Materials = value; }
        }

        public Geom[] Geoms
        {
            get { return m_Geoms; }
            set { m_Geoms = value; }
        }

        public Array Vertices
        {
            get { return m_Vertices; }
            set { m_Vertices = value; }
        }

        /// <summary>
        /// Decides the format by the runtime type of the first element and returns null when the
        /// array holds another vertex format.
        /// </summary>
        public M2SkinnedFormat[] VerticesSkinned
        {
            get 
            {
                if (m_Vertices == null)
                    return null;
                // Element 0 is boxed by GetValue only to test its type; the cast then reinterprets
                // the whole array.
                if (m_Vertices.GetValue(0) is M2SkinnedFormat)
                    return (M2SkinnedFormat[])m_Vertices;
                else
                    return null; 
            }
            set { m_Vertices = value; }
        }

        public Vector3[] VertexPositions
        {
            get { return mVertexPositions; }
        }

        /// <summary>
        /// Mirror of VerticesSkinned for the standard Geometry3D format.
        /// </summary>
        public Geometry3D[] VerticesStandard
        {
            get 
            {
                if (m_Vertices == null)
                    return null;
                if (m_Vertices.GetValue(0) is Geometry3D)
                    return (Geometry3D[])m_Vertices; 
                else
                    return null;
            }
            set { m_Vertices = value; }
        }

        public UInt16[] Indices
        {
            get { return m_Indices; }
            set { m_Indices = value; }
        }

        public Matrix ClonedMatrix
        {
            get { return m_ClonedMatrix; }
            set { m_ClonedMatrix = value; }
        }

        public Matrix WorldMatrix
        {
            get { return m_WorldMatrix; }
            set { m_WorldMatrix = value; }
        }

        public Matrix HelperTransformMatrix
        {
            get { return m_HelperTransformMatrix; }
            set { m_HelperTransformMatrix = value; }
        }

        public IndexBuffer IndexBuffer
        {
            get { return m_IndexBuffer; }
            set { m_IndexBuffer = value; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return m_VertexBuffer; }
            set { m_VertexBuffer = value; }
        }

        public Int32 GeometryDataIndex
        {
            get { return mGeometryDataIndex; }
            set { mGeometryDataIndex = value; }
        }

        /// <summary>
        /// Read-only here; SetColor is the way to change it, and Update copies it into every geom.
        /// </summary>
        public Vector4 Color
        {
            get { return m_Color; }
        }
        #endregion

        #region Optimization Function
        /// <summary>
        /// Merges identical skinned vertices and rewrites the index list to point at the survivors.
        /// Example: vertices A, B, A' where A' matches A in position, texcoord, normal, blend
        /// indices and weights give flags [false, false, true]. Two vertices are kept, and indices
        /// [0, 1, 2] become [0, 1, 0]. The work grows with the square of the vertex count, and it
        /// needs m_Vertices to hold skinned vertices.
        /// </summary>
        public void Optimize()
        {
            M2SkinnedFormat[] tOriginalVertices = VerticesSkinned;
            Boolean[] tOptimizedIndices = new Boolean[m_Vertices.Length];

            for (Int32 i = 0; i < tOriginalVertices.Length; i++)
            {
                Int32 tDuplicateCount = 0;
                // A vertex already flagged as a duplicate is skipped, so only the first of each
                // group of equal vertices marks the others.
                if (tOptimizedIndices[i] == false)
                {
                    for (Int32 j = 0; j < tOriginalVertices.Length; j++)
                    {
                        if ((i != j) &&
                            (tOptimizedIndices[j] == false) &&
                            (tOriginalVertices[i].Position             == tOriginalVertices[j].Position) &&
                            (tOriginalVertices[i].TexCoord1            == tOriginalVertices[j].TexCoord1) &&
                           (tOriginalVertices[i].Normal               == tOriginalVertices[j].Normal) &&
                           (tOriginalVertices[i].BlendIndices        == tOriginalVertices[j].BlendIndices) &&
                           (tOriginalVertices[i].BlendWeights        == tOriginalVertices[j].BlendWeights))
                        {
                            // Flag j as a later copy of i; flagged vertices are left out of the
                            // compacted array.
                            tOptimizedIndices[j] = true;
                            tDuplicateCount++;
                        }
                    }
                }
            }

            // Counting the unflagged vertices sizes the compacted array.
            Int32 tOptimizedVertexCount = 0;
            for (Int32 i = 0; i < tOptimizedIndices.Length; i++)
            {
                if (tOptimizedIndices[i] == false)
                    tOptimizedVertexCount++;
            }

            M2SkinnedFormat[] tOptimizedVertices = new M2SkinnedFormat[tOptimizedVertexCount];
            Int32[] tOriginalToOptimizedVertices = new Int32[tOptimizedVertexCount];

            Int32 tVertexIndex = 0;
            // Unflagged vertices are copied in their original order, so the first vertex of each
            // group keeps the lowest new slot.
            for (Int32 i = 0; i < tOriginalVertices.Length; i++)
            {
                if (tOptimizedIndices[i] == false)
                {
                    tOriginalToOptimizedVertices[tVertexIndex] = i;
                    tOptimizedVertices[tVertexIndex++] = tOriginalVertices[i];
                }
            }

            // Each index is remapped by searching the compacted array for the first vertex whose
            // attributes equal those of the original vertex it pointed to. The original array is
            // read, not m_Indices' new values, because the old index still selects the source
            // vertex.
            for (Int32 i = 0; i < m_Indices.Length; i++)
            {
                for (Int32 j = 0; j < tOptimizedVertices.Length; j++)
                {
                    if ((tOriginalVertices[m_Indices[i]].Position == tOptimizedVertices[j].Position) &&
                        (tOriginalVertices[m_Indices[i]].TexCoord1 == tOptimizedVertices[j].TexCoord1) &&
                        (tOriginalVertices[m_Indices[i]].Normal == tOptimizedVertices[j].Normal) &&
                        (tOriginalVertices[m_Indices[i]].BlendIndices == tOptimizedVertices[j].BlendIndices) &&
                        (tOriginalVertices[m_Indices[i]].BlendWeights == tOptimizedVertices[j].BlendWeights))
                    {
                        // The cast to UInt16 matches the 16-bit index buffer; a new index is
                        // always smaller than the old vertex count.
                        m_Indices[i] = (UInt16)j;
                        break;
                    }
                }
            }

            m_Vertices = tOptimizedVertices;

            // Existing GPU buffers are refreshed in place with the shorter data, so geoms that
            // share them see the change.
            if (m_VertexBuffer != null)
                m_VertexBuffer.SetData<M2SkinnedFormat>(tOptimizedVertices);

            if (m_IndexBuffer != null)
                m_IndexBuffer.SetData<UInt16>(m_Indices);

            // Every geom's draw call is told the new vertex count; DrawCallParams is copied out,
            // changed and assigned back because it is read and written as a whole value.
            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                if (m_Geoms[i] != null)
                {
                    DrawCallParams tDrawCallParams = m_Geoms[i].DrawCallParams;
                    tDrawCallParams.VertexCount = tOptimizedVertices.Length;
                    m_Geoms[i].DrawCallParams = tDrawCallParams;
                }
            }
        }
        #endregion
        #region Constructor
        public BrainSceneObjectModel() : base(BrainSceneObjectType.Model) { }

        /// <summary>
        /// Wraps a single ready-made geom, with no vertex data, bounds or buffers of its own.
        /// </summary>
        public BrainSceneObjectModel(Geom geom) : base(BrainSceneObjectType.Model)
        {
            m_Geoms = new Geom[1];
            m_Geoms[0] = geom;
        }

        /// <summary>
        /// Copy constructor: the vertex and index arrays, materials, positions, skin and GPU
        /// buffers are shared by reference with the source. The bounds are copied. Each geom is
        /// cloned and pointed at the shared buffers, and a skinned copy gets its own animator so it
        /// can play animations independently of the source.
        /// </summary>
        public BrainSceneObjectModel(BrainSceneObjectModel clone) : base(clone)
        {
            m_GeometryBody                = new BrainGeometryInfo(clone.m_GeometryBody);
            mGeometryDataIndex            = clone.mGeometryDataIndex;
            m_Name                        = clone.Name;
            m_Vertices                    = clone.m_Vertices;
            m_Indices                     = clone.m_Indices;
            m_HelperTransformMatrix       = clone.m_HelperTransformMatrix;
            m_Materials                   = clone.m_Materials;
            mVertexPositions              = clone.mVertexPositions;
            mBoundingBox                  = clone.mBoundingBox;
            // CopyTo writes into this object's own corner array, so later changes to the source's
            // corners do not reach the copy.
            clone.mBoundingBoxCorners.CopyTo(mBoundingBoxCorners, 0);
            mBoundingSphere               = clone.mBoundingSphere;

            if (clone.VertexBuffer != null)
                m_VertexBuffer = clone.VertexBuffer;

            if (clone.IndexBuffer != null)
                m_IndexBuffer = clone.IndexBuffer;

            if (clone.Skin != null)
            {
                m_Skin = clone.m_Skin;
                // A fresh animator over the shared skin keeps animation state per instance.
                m_Animator = new SkinAnimator(m_Skin);
            }

            Geoms = new Geom[clone.Geoms.Length];
            for (Int32 i = 0; i < clone.Geoms.Length; i++)
            {
                // Each cloned geom is rebound to this model's buffers, which are the same buffers
                // as the source's.
                Geoms[i] = clone.Geoms[i].Clone();
                Geoms[i].VertexBuffer = VertexBuffer;
                Geoms[i].IndexBuffer = IndexBuffer;
            }

            m_Color                       = clone.Color;
            m_WorldMatrix                 = clone.m_WorldMatrix;

            m_ClonedMatrix = clone.m_ClonedMatrix;
            // An initial Update pushes colour, culling and animator state into the new geoms
            // straight away.
            Update(new BrainTime());
        }
        #endregion

        /// <summary>
        /// After the base records the effect, each geom gets the resulting FX. Geoms already on the
        /// renderer also get the hue, the highlight alpha and a new frame shader, and are removed
        /// and added again in the renderer's data buffers.
        /// </summary>
        public override void EnableEffect(BrainSceneObjectFX fx)
        {
            base.EnableEffect(fx);

            if (m_Geoms == null)
                return;

            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].GeomFX = mObjectFX;
                if (m_IsOnRenderer)
                {
                    // Byte channels become 0–1 floats; for example a red channel of 128 gives
                    // about 0.502.
                    m_Geoms[i].HueColor = new Vector4(HueColor.R / 255.0f,
                                                  HueColor.G / 255.0f,
                                                  HueColor.B / 255.0f,
                                                  HueColor.A / 255.0f);
                    m_Geoms[i].HighlightColorAlpha = mHighlightFxColorAlpha;
                    m_Geoms[i].AssignFrameShader();
                    BrainGraphics.GraphicDevice.Renderer.DataBuffers.Remove(m_Geoms[i]);
                    BrainGraphics.GraphicDevice.Renderer.DataBuffers.Add(m_Geoms[i]);
                }
            }
        }

        /// <summary>
        /// Counterpart of EnableEffect: geoms take the updated FX. Those on the renderer get a new
        /// frame shader and are registered again; hue and highlight are not touched.
        /// </summary>
        public override void DisableEffect(BrainSceneObjectFX fx)
        {
            base.DisableEffect(fx);

            if (m_Geoms == null)
                return;

            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].GeomFX = mObjectFX;
                if (m_IsOnRenderer)
                {
                    m_Geoms[i].AssignFrameShader();
                    BrainGraphics.GraphicDevice.Renderer.DataBuffers.Remove(m_Geoms[i]);
                    BrainGraphics.GraphicDevice.Renderer.DataBuffers.Add(m_Geoms[i]);
                }
            }
        }

        #region Member Functions
        #region Clone
        public override BrainSceneObject Clone()
        {
            return new BrainSceneObjectModel(this);
        }

        /// <summary>
        /// Multiplies the given matrix into the cloned matrix, then rebuilds the bounding data as
        /// an axis-aligned box over all vertex positions moved by the accumulated cloned matrix
        /// only. For example, positions from x = -1 to 1 under a uniform scale of 2 give a box from
        /// -2 to 2 on x.
        /// </summary>
        public override void CloneTransform(Matrix matrix)
        {
            m_ClonedMatrix *= matrix;
            Vector3 tNewPos = new Vector3();
            // Starting the max at float.MinValue and the min at float.MaxValue lets the first
            // vertex set both bounds.
            Vector3 tMaxValues = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 tMinValues = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            for (Int32 i = 0; i < mVertexPositions.Length; i++)
            {
                Vector3.Transform(ref mVertexPositions[i], ref m_ClonedMatrix, out tNewPos);

                tMaxValues.X = Math.Max(tNewPos.X, tMaxValues.X);
                tMaxValues.Y = Math.Max(tNewPos.Y, tMaxValues.Y);
                tMaxValues.Z = Math.Max(tNewPos.Z, tMaxValues.Z);

                tMinValues.X = Math.Min(tNewPos.X, tMinValues.X);
                tMinValues.Y = Math.Min(tNewPos.Y, tMinValues.Y);
                tMinValues.Z = Math.Min(tNewPos.Z, tMinValues.Z);
            }

            // The new geometry info has a null first argument and only the freshly computed
            // extents.
            m_GeometryBody = new BrainGeometryInfo(null, tMaxValues, tMinValues);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the geometry info and every geom, then releases the vertex and index buffers
        /// only when the base's m_Cloned flag is false. This leaves buffers alone for a model
        /// flagged as cloned, since clones share them.
        /// </summary>
        public override void Dispose()
        {
            if (m_GeometryBody != null)
                m_GeometryBody.Dispose();

            if (m_Geoms != null)
            {
                for (Int32 i = 0; i < m_Geoms.Length; i++)
				{
                    // Each geom is disposed and its slot cleared before the array itself is
                    // dropped.
                    m_Geoms[i].Dispose();
					m_Geoms[i] = null;
				}

                m_Geoms = null;
            }

            if (!m_Cloned)
            {
                if (m_VertexBuffer != null)
                {
                    m_VertexBuffer.Dispose();
                    m_VertexBuffer = null;
                }

                if (m_IndexBuffer != null)
                {
                    m_IndexBuffer.Dispose();
                    m_IndexBuffer = null;
                }
            }

            // The base is disposed last, after this object's own resources.
            base.Dispose();
        }
        #endregion

        /// <summary>
        /// Rebuilds GPU state from the CPU arrays after deserialization. It creates the index and
        /// vertex buffers, binds each geom to its material by name and to the buffers, and
        /// recreates the animator. It then runs one Update at zero game time. The buffer size in
        /// bytes is the vertex count times the vertex format size.
        /// </summary>
        public override void OnDeserialized()
        {
            if (m_Indices != null)
                m_IndexBuffer = BrainGraphics.GraphicDevice.CreateIndexBuffer(this, m_Indices);

            if (m_Vertices != null)
            {
                // The skinned format is chosen when the first vertex is M2SkinnedFormat; any other
                // content is uploaded as Geometry3D.
                if (VerticesSkinned != null)
                    m_VertexBuffer = BrainGraphics.GraphicDevice.CreateVertexBuffer(this, 
                                                                    Vertices.Length * M2SkinnedFormat.Size, 
                                                                    BufferUsage.WriteOnly, 
                                                                    VerticesSkinned);
                else
                    m_VertexBuffer = BrainGraphics.GraphicDevice.CreateVertexBuffer(this, 
                                                                    Vertices.Length * Geometry3D.Size, 
                                                                    BufferUsage.WriteOnly, 
                                                                    VerticesStandard);
            }

            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                if (m_Geoms[i].MaterialRefName != null && m_Materials != null)
                {
                    for (Int32 j = 0; j < m_Materials.Length; j++)
                    {
                        // The first material whose name equals the geom's reference wins; a geom
                        // with no match keeps whatever material it had.
                        if (m_Geoms[i].MaterialRefName == m_Materials[j].Name)
                        {
                            m_Geoms[i].BrainMaterial = m_Materials[j];
                            break;
                        }
                    }
                }
                m_Geoms[i].OnDeserialize();
                // The geoms are bound to the buffers after OnDeserialize so they end up using this
                // model's buffers.
                m_Geoms[i].VertexBuffer = VertexBuffer;
                m_Geoms[i].IndexBuffer = IndexBuffer;
            }

            if (m_Skin != null)
                m_Animator = new SkinAnimator(m_Skin);

            // One update at zero time sets up geom colour, culling and skin matrices before the
            // base finishes.
            Update(BrainRoot.ZeroGameTime);

            base.OnDeserialized();
        }

        #region Intersects
        /// <summary>
        /// Returns the distance to the nearest hit, or null on a miss. When the triangle basis is
        /// requested, every indexed triangle is transformed by the matrix the geoms are drawn with
        /// and tested against the ray. Otherwise a transformed bounding sphere is used. A model
        /// without indices of its own (a map's model) gives no hit.
        /// </summary>
        public override float? Intersects(Microsoft.Xna.Framework.Ray ray, Boolean trianglebasis)
        {
            // Without bounds there is no hit, and triangle picking also needs the CPU index list.
            if (m_GeometryBody == null || (trianglebasis && m_Indices == null))
                return null;
            // Same matrix order as the geoms use when drawn: helper first, then world, then the
            // cloned transform.
            Matrix tWorldMatrix = m_HelperTransformMatrix * m_WorldMatrix * m_ClonedMatrix;
            if (trianglebasis)
            {
                float tCurrentDistance = float.MaxValue;
                // Indices are read in groups of three as triangles, each corner looked up in the
                // CPU position copy.
                for (int i = 0; i < m_Indices.Length; i += 3)
                {
                    int t0 = m_Indices[i]; 
                    int t1 = m_Indices[i + 1];
                    int t2 = m_Indices[i + 2];

                    Vector3 tT0 = Vector3.Transform(mVertexPositions[t0], tWorldMatrix); 
                    Vector3 tT1 = Vector3.Transform(mVertexPositions[t1], tWorldMatrix);
                    Vector3 tT2 = Vector3.Transform(mVertexPositions[t2], tWorldMatrix);

                    float tDistance = 0.0f;

                    if (BrainMaths.RayTriangleIntersect(ref ray, ref tT0, ref tT1, ref tT2, out tDistance))
                    {
                        // Only the nearest hit along the ray is kept.
                        if (tDistance < tCurrentDistance)
                            tCurrentDistance = tDistance;
                    }
                }

                // A distance still at float.MaxValue means no triangle was hit.
                if (tCurrentDistance == float.MaxValue)
                    return null;

                return tCurrentDistance;
            }
            else
            {
                Vector3 tCenter = Vector3.Transform(mBoundingSphere.Center, tWorldMatrix);
                // The radius is scaled by moving a point of the sphere, the centre plus (r, 0, 0).
                Vector3 tMaxSize = Vector3.Transform(mBoundingSphere.Center + 
                                                    new Vector3(mBoundingSphere.Radius, 0, 0),
                                                    tWorldMatrix);

                float tScaledRadius = Vector3.Distance(tCenter, tMaxSize);
                BoundingSphere tCalculationSphere = new BoundingSphere(tCenter, tScaledRadius);
                // The bounding sphere test gives the ray distance to the sphere, or null on a
                // miss.
                return tCalculationSphere.Intersects(ray);
            }
        }
        #endregion

        /// <summary>
        /// Copies the flag onto every geom; nothing happens when there are no geoms.
        /// </summary>
        public override void SetImprovedBlending(bool enabled)
        {
            if (m_Geoms == null)
                return;

            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].ImprovedAlphaBlending = enabled;
            }
        }

        public override void SetSpecialObject(bool enabled)
        {
            if (m_Geoms == null)
                return;

            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].SpecialObject = enabled;
            }
        }

        /// <summary>
        /// Gives every geom the full helper × world × cloned matrix, plus a box made from the
        /// model's local box moved by the world translation only, so rotation and scale do not
        /// change this box. For example, a box from (0,0,0) to (1,1,1) with the world translation
        /// (5,0,0) becomes (5,0,0) to (6,1,1). The culling flags are copied as well.
        /// </summary>
        private void UpdateSubmodelProperties()
        {
            #region Update Geom Properties
            if (m_Geoms != null &&
                m_GeometryBody != null)
            {
                BoundingBox tChildBoundingBox = m_GeometryBody.AABB.XNABB;
                tChildBoundingBox = new BoundingBox(tChildBoundingBox.Min + m_WorldMatrix.Translation, tChildBoundingBox.Max + m_WorldMatrix.Translation);
                // multiplying with m_ClonedMatrix as well so that the geoms world will contain cloned transformations as well
                Matrix tWorldMatrix = m_HelperTransformMatrix * m_WorldMatrix * m_ClonedMatrix;
                for (int i = 0; i < m_Geoms.Length; i++)
                {
                    m_Geoms[i].WorldMatrix = tWorldMatrix;
                    m_Geoms[i].AABB        = tChildBoundingBox;
                    m_Geoms[i].Culled = Culled;
                    m_Geoms[i].ShadowCameraCulled = mShadowCameraCulled;
                }
            }
            #endregion
        }

        #region Update
        /// <summary>
        /// Advances the animator, refreshes geom placement for dynamic objects that are visible and
        /// not culled, and copies the culling flags to the geoms. It then stops early for culled or
        /// hidden models. Otherwise it resets the flags for the next cull pass, updates the skin
        /// and pushes colour, highlight and skin matrices into each geom.
        /// </summary>
        public override void Update(BrainTime time)
        {
            #region Update Animator
            if (m_Animator != null)
                m_Animator.UpdateAnimation(time);
            #endregion

            #region Update Submodel Properties
            if (m_DynamicObject && m_Visible && !Culled)
                UpdateSubmodelProperties();
            #endregion
            
            #region Update Geom Properties
            if (m_Geoms != null)
            {
                for (int i = 0; i < m_Geoms.Length; i++)
                {
                    // The geoms take the flags set by the last cull pass before they are reset
                    // below.
                    m_Geoms[i].Culled = Culled;
                    m_Geoms[i].ShadowCameraCulled = mShadowCameraCulled;
                }
            }
            #endregion

            #region Culled Test
            // A culled or hidden model keeps all flags at "culled" and skips the skin and geom
            // updates for this frame.
            if (Culled || !m_Visible)
            {
                Culled = true;
                mShadowCameraCulled = true;
                HelperCullTested = false;
                HelperShadowCullTested = false;
                return;
            }
            #endregion

            // set culled to true/false in each update
            Culled = true;
            // The model stays culled for both the camera and the shadow pass unless the next Cull
            // call clears the flags; the helper test markers are cleared too.
            mShadowCameraCulled = true;
            HelperCullTested = false;
            HelperShadowCullTested = false;

            #region Update Skin
            if (m_Animator != null)
                m_Animator.UpdateSkin(time);
            #endregion

            #region Update Geoms
            if (m_Geoms != null)
            {
                for (int i = 0; i < m_Geoms.Length; i++)
                {
                    m_Geoms[i].HighlightColorAlpha = mHighlightFxColorAlpha;
                    m_Geoms[i].GeomColor = m_Color;
                    if (m_Animator != null)
                        m_Geoms[i].SkinMatrices = m_Animator.FinalMatrices;
                    m_Geoms[i].Update(time);
                    if (m_DynamicObject)
                        m_Geoms[i].RequiresFilling = true;
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Plays once. The base is told about the animation even when there is no animator.
        /// </summary>
        public override void PlayAnimation(SkinAnimationID id)
        {
            if (Animator != null)
                Animator.Play(id, false);

            base.PlayAnimation(id);
        }

        /// <summary>
        /// Plays looped, but returns without calling the base when there is no animator; the base
        /// receives the same call as in the one-shot case.
        /// </summary>
        public override void PlayAnimationLoop(SkinAnimationID id)
        {
            if (Animator == null)
                return;

            Animator.Play(id, true);

            base.PlayAnimation(id);
        }

        /// <summary>
        /// Turns lighting off on every geom that has a lighting material and leaves the others
        /// unchanged.
        /// </summary>
        public void DisableLighting()
        {
            if (m_Geoms == null) return;
            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                if (m_Geoms[i].LightingMaterial != null)
                    m_Geoms[i].LightingMaterial.Lit = false;
            }
        }

        /// <summary>
        /// Geoms are enabled before the base shows the object.
        /// </summary>
        public override void Show()
        {
            if (m_Geoms != null)
            {
                for (int i = 0; i < m_Geoms.Length; i++)
                {
                    m_Geoms[i].Enabled = true;
                }
            }
            base.Show();
        }

        public override void Hide()
        {
            if (m_Geoms != null)
            {
                for (int i = 0; i < m_Geoms.Length; i++)
                {
                    m_Geoms[i].Enabled = false;
                }
            }
            base.Hide();
        }

        #region SetWorldMatrix
        /// <summary>
        /// Only stores the matrix; geoms pick it up through UpdateSubmodelProperties on the next
        /// dynamic update or scene insertion.
        /// </summary>
        public override void SetWorldMatrix(Matrix matrix)
        {
            m_WorldMatrix = matrix;
        }
        #endregion

        /// <summary>
        /// Registers every geom with the renderer once, casting by geom type. It then marks the
        /// model as on the renderer, asks for a lighting update and pushes matrices and boxes to
        /// the geoms. Static objects get their placement here, because Update only does it for
        /// dynamic ones.
        /// </summary>
        public override void OnInsertToScene()
        {
            if (!m_IsOnRenderer)
            {
                for (Int32 i = 0; i < m_Geoms.Length; i++)
                {
                    m_Geoms[i].AssignFrameShader();
                    // Geoms that are not Standard are treated as skinned for the cast.
                    if (m_Geoms[i].GeomType == GeomType.Standard)
                        BrainGraphics.GraphicDevice.Renderer.DataBuffers.Add((Geom3D)m_Geoms[i]);
                    else
                        BrainGraphics.GraphicDevice.Renderer.DataBuffers.Add((Geom3DSkinned)m_Geoms[i]);
                }
            }
            m_IsOnRenderer = true;
            base.OnInsertToScene();
            mRequiresLightingUpdate = true;
            UpdateSubmodelProperties();
        }

        /// <summary>
        /// Removes only the geoms the renderer still lists, so a geom that is already gone is
        /// skipped.
        /// </summary>
        public override void OnRemoveFromScene()
        {
            if (m_IsOnRenderer)
            {
                for (Int32 i = 0; i < m_Geoms.Length; i++)
                {
                    if (BrainGraphics.GraphicDevice.Renderer.DataBuffers.Exists(m_Geoms[i]))
                    {
                        if (m_Geoms[i].GeomType == GeomType.Standard)
                            BrainGraphics.GraphicDevice.Renderer.DataBuffers.Remove((Geom3D)m_Geoms[i]);
                        else
                            BrainGraphics.GraphicDevice.Renderer.DataBuffers.Remove((Geom3DSkinned)m_Geoms[i]);
                    }
                }
            }
            m_IsOnRenderer = false;
            base.OnRemoveFromScene();
        }

        public override void SetReceiveShadow(bool value)
        {
            base.SetReceiveShadow(value);
            if (m_Geoms == null)
                return;
            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].ReceiveShadow = value;
            }
        }

        public override void SetCastShadow(bool value)
        {
            base.SetCastShadow(value);
            if (m_Geoms == null)
                return;
            for (Int32 i = 0; i < m_Geoms.Length; i++)
            {
                m_Geoms[i].CastShadow = value;
            }
        }

        #region CullTest
        /// <summary>
        /// Returns the local box corners moved by the world translation only, written into the
        /// reused scratch array; it returns null when there are no bounds.
        /// </summary>
        public override Vector3[] GetTransformedBoundingBoxCorners()
        {
            if (m_GeometryBody == null)
                return null;

            for (int i = 0; i < m_GeometryBody.AABB.Corners.Length; i++)
            {
                mTransformedBoundingBoxCorners[i] = m_GeometryBody.AABB.Corners[i] + WorldMatrix.Translation;
            }

            return mTransformedBoundingBoxCorners;
        }

        /// <summary>
        /// Returns true when the box is fully outside the frustum, meaning "cull it". The local box
        /// is first grown by the bias on every side and then moved by the world translation. For
        /// example, with a bias of 2, a box from (0,0,0) to (1,1,1) becomes (-2,-2,-2) to (3,3,3)
        /// before the translation is added.
        /// </summary>
        public override Boolean CullTest(ref BrainFrustum frustum, float bias)
        {
            if (m_GeometryBody == null)
                return false;
            Vector3 tPos = m_WorldMatrix.Translation;
            // Every call is counted in the engine statistics, whatever its result.
            EngineStatistics.SceneObjectCullTests++;
            BoundingBox tTransformedBoundingBox = m_GeometryBody.AABB.XNABB;
            {
                if (bias != 0.0f)
                {
                    Vector3 tBias = new Vector3(bias, bias, bias);
                    Vector3.Add(ref tTransformedBoundingBox.Max, ref tBias, out tTransformedBoundingBox.Max);
                    Vector3.Subtract(ref tTransformedBoundingBox.Min, ref tBias, out tTransformedBoundingBox.Min);
                }
                // The translation is skipped only when it is exactly zero; the result would be the
                // same either way.
                if (tPos.X != 0.0f || tPos.Y != 0.0f || tPos.Z != 0.0f)
                {
                    Vector3.Add(ref tTransformedBoundingBox.Max, ref tPos, out tTransformedBoundingBox.Max);
                    Vector3.Add(ref tTransformedBoundingBox.Min, ref tPos, out tTransformedBoundingBox.Min);
                }
            }

            ContainmentType tCheck = frustum.Contains(tTransformedBoundingBox);
            // Only a fully outside box counts as culled; a box that intersects or is contained
            // stays visible.
            if (tCheck == ContainmentType.Disjoint)
                return true;

            return false;
        }

        public override Boolean CullTest(ref BrainFrustum frustum)
        {
            return CullTest(ref frustum, 0.0f);
        }

        /// <summary>
        /// The scene pass tests the exact box. The shadow pass adds a bias of 2.0, so objects just
        /// outside the shadow frustum are still kept.
        /// </summary>
        public override void Cull(ref BrainFrustum frustum, CullPass pass)
        {
            switch (pass)
            {
                case CullPass.Scene:
                    Culled = CullTest(ref frustum, 0.0f);
                    break;
                case CullPass.Shadow:
                    mShadowCameraCulled = CullTest(ref frustum, 2.0f);
                    break;
            }
        }
        #endregion

        public override void SetColor(Microsoft.Xna.Framework.Graphics.Color color)
        {
            // RGB come from the colour bytes divided by 255, while alpha comes from the object's
            // current m_Alpha rather than from the given colour.
            m_Color = new Vector4(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, m_Alpha);
        }

        /// <summary>
        /// True as soon as any geom's material uses alpha blending or alpha testing; geoms without
        /// a material are ignored.
        /// </summary>
        public override Boolean HasAlphaGeometry()
        {
            if (m_Geoms != null)
            {
                for (Int32 i = 0; i < m_Geoms.Length; i++)
                {
                    if (m_Geoms[i].BrainMaterial != null)
                    {
                        if (m_Geoms[i].BrainMaterial.AlphaBlending == true)
                            return true;
                        if (m_Geoms[i].BrainMaterial.AlphaTest == true)
                            return true;
                    }
                }
            }
            

            return false;
        }

        /// <summary>
        /// Builds a model around a single line-selection geom.
        /// </summary>
        public static BrainSceneObjectModel CreateTestModel()
        {
            Geom3D aGeom = Geom3D.CreateLineSelection();
            BrainSceneObjectModel aModel = new BrainSceneObjectModel(aGeom);

            return aModel;
        }
        #endregion
        #region Serializable
        /// <summary>
        /// Reads tokens in a loop until TOKEN_BRAINSCENEOBJECTMODEL_END. Each token picks which
        /// block follows, and the blocks may come in any order. After the end token comes the
        /// helper matrix, and then every geom is bound to the shared buffers and to its material by
        /// name. Indices and vertices go straight into GPU buffers.
        /// </summary>
        public override void Read(ContentReader reader)
        {
            String tTokenName = null;

            Int32 tTempIndicesCount = 0;

            do
            {
                // Each string read is compared against every token name in turn, so an unknown
                // token is read and ignored.
                tTokenName = reader.ReadString();

                if (tTokenName == "TOKEN_BRAINSCENEOBJECT_BEGIN")
                    base.Read(reader);

                if (tTokenName == "TOKEN_SKIN_BEGIN")
                {
                    m_Skin = new Skin();
                    m_Skin.Read(reader);
                    // A skin always gets a fresh animator right away.
                    m_Animator = new SkinAnimator(m_Skin);
                }

                if (tTokenName == "TOKEN_GEOMETRYINFO_BEGIN")
                {
                    m_GeometryBody = new BrainGeometryInfo();
                    m_GeometryBody.Read(reader);
                }

                if (tTokenName == "TOKEN_MATERIAL_LIST_BEGIN")
                {
                    Int32 tCount = reader.ReadInt32();
                    m_Materials = new BrainMaterial[tCount];
                    for (Int32 i = 0; i < m_Materials.Length; i++)
                    {
                        m_Materials[i] = new BrainMaterial();
                        m_Materials[i].Read(reader);
                    }
                }

                if (tTokenName == "TOKEN_GEOM_LIST_BEGIN")
                {
                    Int32 tCount = reader.ReadInt32();
                    m_Geoms = new Geom[tCount];
                    // Each geom entry carries its own begin token, which decides between a
                    // standard and a skinned geom.
                    for (Int32 i = 0; i < m_Geoms.Length; i++)
                    {
                        tTokenName = reader.ReadString();
                        // A geom entry whose token matches neither kind leaves its slot null.
                        if (tTokenName == "TOKEN_GEOM3D_BEGIN")
                        {
                            m_Geoms[i] = new Geom3D();
                            m_Geoms[i].Read(reader);
                        }
                        if (tTokenName == "TOKEN_GEOM3DSKIN_BEGIN")
                        {
                            m_Geoms[i] = new Geom3DSkinned();
                            m_Geoms[i].Read(reader);
                        }
                    }
                }
                
                if (tTokenName == "TOKEN_GEOMETRYDATAINDEX_BEGIN")
                    mGeometryDataIndex = reader.ReadInt32();

                if (tTokenName == "TOKEN_INDICES_BEGIN")
                {
                    tTempIndicesCount   = reader.ReadInt32();

                    // The byte count is 2 bytes per 16-bit index, for example 300 indices read 600
                    // bytes.
                    BrainSmartUnionArray tIndexArray = BrainLoadingAssistant.Singleton.ReadSmartArray(sizeof(UInt16) * tTempIndicesCount, reader);

                    m_IndexBuffer   = BrainGraphics.GraphicDevice.CreateIndexBuffer(this, 
                                                                                    tIndexArray.Bytes.Length,
                                                                                    BufferUsage.WriteOnly, 
                                                                                    IndexElementSize.SixteenBits);
                    m_IndexBuffer.SetData(tIndexArray.Bytes);
                    // The indices are kept beside the GPU buffer for picking (Intersects).
                    m_Indices = tIndexArray.UShorts;
                }

                // Standard vertices: each is set to white, its position is copied to the CPU
                // array, and the min and max extents are tracked for the bounding box and sphere.
                if (tTokenName == "TOKEN_VERTICES_GEOMETRY3D_BEGIN")
                {
                    Int32 tVerticesCount = reader.ReadInt32();

                    BrainSmartUnionArray tVertexArray = BrainLoadingAssistant.Singleton.ReadSmartArray(BrainEngine.BrainGraphics.VertexFormat.Geometry3D.Size * tVerticesCount, reader);

                    mVertexPositions = new Vector3[tVerticesCount];

                    Vector3 tMaxValues = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                    Vector3 tMinValues = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                    for (Int32 i = 0; i < mVertexPositions.Length; i++)
                    {
                        tVertexArray.Geometry3D[i].Color = Microsoft.Xna.Framework.Graphics.Color.White;
                        mVertexPositions[i] = tVertexArray.Geometry3D[i].Position;

                        tMaxValues.X = Math.Max(mVertexPositions[i].X, tMaxValues.X);
                        tMaxValues.Y = Math.Max(mVertexPositions[i].Y, tMaxValues.Y);
                        tMaxValues.Z = Math.Max(mVertexPositions[i].Z, tMaxValues.Z);

                        tMinValues.X = Math.Min(mVertexPositions[i].X, tMinValues.X);
                        tMinValues.Y = Math.Min(mVertexPositions[i].Y, tMinValues.Y);
                        tMinValues.Z = Math.Min(mVertexPositions[i].Z, tMinValues.Z);
                    }

                    Vector3 tCenter = Vector3.Zero;

                    // The centre is the middle of the box on each axis.
                    tCenter.X = tMinValues.X + (tMaxValues.X - tMinValues.X) / 2.0f;
                    tCenter.Y = tMinValues.Y + (tMaxValues.Y - tMinValues.Y) / 2.0f;
                    tCenter.Z = tMinValues.Z + (tMaxValues.Z - tMinValues.Z) / 2.0f;

                    mBoundingBox = new BoundingBox(tMinValues, tMaxValues);

                    // Corners are listed with the bottom face (min Y) first, then the top face,
                    // each in the same order around X and Z.
                    mBoundingBoxCorners[0] = new Vector3(tMinValues.X, tMinValues.Y, tMinValues.Z);
                    mBoundingBoxCorners[1] = new Vector3(tMinValues.X, tMinValues.Y, tMaxValues.Z);
                    mBoundingBoxCorners[2] = new Vector3(tMaxValues.X, tMinValues.Y, tMaxValues.Z);
                    mBoundingBoxCorners[3] = new Vector3(tMaxValues.X, tMinValues.Y, tMinValues.Z);
                    mBoundingBoxCorners[4] = new Vector3(tMinValues.X, tMaxValues.Y, tMinValues.Z);
                    mBoundingBoxCorners[5] = new Vector3(tMinValues.X, tMaxValues.Y, tMaxValues.Z);
                    mBoundingBoxCorners[6] = new Vector3(tMaxValues.X, tMaxValues.Y, tMaxValues.Z);
                    mBoundingBoxCorners[7] = new Vector3(tMaxValues.X, tMaxValues.Y, tMinValues.Z);

                    // The radius is the largest corner distance from the centre, which is half the
                    // box diagonal; for example a box from (0,0,0) to (2,2,2) gives centre (1,1,1)
                    // and radius √3 ≈ 1.732.
                    float tRadius = float.MinValue;

                    for (Int32 i = 0; i < mBoundingBoxCorners.Length; i++)
                    {
                        float tDstToCenter = Vector3.Distance(mBoundingBoxCorners[i], tCenter);
                        if (tDstToCenter > tRadius)
                            tRadius = tDstToCenter;
                    }

                    mBoundingSphere = new BoundingSphere(tCenter, tRadius);

                    // The GPU buffer gets the raw bytes as modified in the loop above; the CPU
                    // vertex array is cleared afterwards.
                    m_VertexBuffer  = new VertexBuffer(BrainGraphics.GraphicDevice.Direct3DDevice, 
                                                       tVertexArray.Bytes.Length, 
                                                       BufferUsage.WriteOnly);
                    m_VertexBuffer.SetData(tVertexArray.Bytes);
                    m_Vertices = null;
                }

                // Skinned vertices: every blend index component is multiplied by three in place
                // before upload, so an index of 2 becomes 6. Colour is forced to white, and
                // positions are summed for a mean centre while the min and max extents are
                // tracked.
                if (tTokenName == "TOKEN_VERTICES_SKINNED_BEGIN")
                {
                    Int32 tVerticesCount = reader.ReadInt32();

                    BrainSmartUnionArray tVertexArray = BrainLoadingAssistant.Singleton.ReadSmartArray(M2SkinnedFormat.Size * tVerticesCount, reader);

                    mVertexPositions = new Vector3[tVerticesCount];

                    Vector3 tCenter = Vector3.Zero;
                    Vector3 tMaxValues = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                    Vector3 tMinValues = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                    for (Int32 i = 0; i < tVerticesCount; i++)
                    {
                        tVertexArray.M2SkinnedFormat[i].BlendIndices.X *= 3.0f;
                        tVertexArray.M2SkinnedFormat[i].BlendIndices.Y *= 3.0f;
                        tVertexArray.M2SkinnedFormat[i].BlendIndices.Z *= 3.0f;
                        tVertexArray.M2SkinnedFormat[i].BlendIndices.W *= 3.0f;
                        tVertexArray.M2SkinnedFormat[i].Color = Microsoft.Xna.Framework.Graphics.Color.White;
                        mVertexPositions[i] = tVertexArray.M2SkinnedFormat[i].Position;
                        tCenter += mVertexPositions[i];

                        tMaxValues.X = Math.Max(mVertexPositions[i].X, tMaxValues.X);
                        tMaxValues.Y = Math.Max(mVertexPositions[i].Y, tMaxValues.Y);
                        tMaxValues.Z = Math.Max(mVertexPositions[i].Z, tMaxValues.Z);

                        tMinValues.X = Math.Min(mVertexPositions[i].X, tMinValues.X);
                        tMinValues.Y = Math.Min(mVertexPositions[i].Y, tMinValues.Y);
                        tMinValues.Z = Math.Min(mVertexPositions[i].Z, tMinValues.Z);
                    }

                    // For skinned vertices the sphere centre is the mean of the vertices, not the
                    // box centre, and the radius reaches the farthest vertex. No corners are
                    // computed.
                    tCenter /= tVerticesCount;

                    // The sphere reaches the vertex farthest from the mean centre.
                    float tRadius = 0.0f;
                    for (Int32 i = 0; i < tVerticesCount; i++)
                        tRadius = Math.Max(Vector3.Distance(mVertexPositions[i], tCenter), tRadius);

                    mBoundingBox = new BoundingBox(tMinValues, tMaxValues);
                    mBoundingSphere = new BoundingSphere(tCenter, tRadius);

                    m_VertexBuffer = new VertexBuffer(BrainGraphics.GraphicDevice.Direct3DDevice, tVertexArray.Bytes.Length, BufferUsage.WriteOnly);
                    m_VertexBuffer.SetData(tVertexArray.Bytes);
                    m_Vertices = null;
                }
            } while (tTokenName != "TOKEN_BRAINSCENEOBJECTMODEL_END");

            // The helper matrix follows directly after the end token.
            m_HelperTransformMatrix = reader.ReadMatrix();

            if (m_Geoms != null)
            {
                for (Int32 i = 0; i < m_Geoms.Length; i++)
                {
                    // All geoms share the one vertex and index buffer read above.
                    m_Geoms[i].VertexBuffer = m_VertexBuffer;
                    m_Geoms[i].IndexBuffer  = m_IndexBuffer;
                    if (m_Geoms[i].MaterialRefName != null && m_Materials != null)
                    {
                        for (Int32 j = 0; j < m_Materials.Length; j++)
                        {
                            // The first material with a matching name is used; a geom whose name
                            // matches none keeps no material from this step.
                            if (m_Materials[j].Name == m_Geoms[i].MaterialRefName)
                            {
                                m_Geoms[i].BrainMaterial = m_Materials[j];
                                break;
                            }
                        }
                        
                    }
                    
                }
            }
        }
        #endregion
    }
}
