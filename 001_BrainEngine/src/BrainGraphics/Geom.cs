/*
 * Defines the shared state and contract for renderable geometry: GPU vertex and index buffers,
 * draw-call parameters, material, shadow flags, colors, matrices and an optional lighting
 * material. Subclasses supply cloning, distance to camera, frame-shader assignment and the
 * buffer-filling and render steps. Read fills the name, shadow flags, draw call and material
 * reference from a token-tagged content stream. After XML deserialization, OnDeserialize is
 * forwarded to the lighting material. Per frame, Update and BindParameters pass to that lighting
 * material when one is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BrainEngine.Graphics;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainGraphics.Lighting;
using System.Xml.Serialization;
using BrainEngine.Physics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// These attributes let XmlSerializer write and read Geom3D and Geom3DSkinned instances through
    /// a field or list typed as Geom.
    /// </summary>
    [XmlInclude(typeof(Geom3D))]
    [XmlInclude(typeof(Geom3DSkinned))]
    public abstract class Geom : IDisposable, IBrainRenderDataStructure
    {
        /// <summary>
        /// Exposed only through the internal RenderItem getter; nothing in this class assigns it.
        /// </summary>
        protected BrainRenderGeometryItem mRenderItem;
        /// <summary>
        /// Starts true for every new instance; the clone constructor does not copy it, so clones
        /// also start true.
        /// </summary>
        protected bool mRequiresFilling = true;

        public abstract GeomType GeomType {get;}
        
    
        /// <summary>
        /// The clone constructor copies this, so a clone refers to the same geometry data index as
        /// its source.
        /// </summary>
        private Int32 mGeometryDataIndex;
        protected Matrix[] m_SkinMatrices;
        protected Matrix m_WorldMatrix = Matrix.Identity;
        protected bool m_CastShadow = false;
        protected BoundingBox mAABB;

        public BrainSceneObjectFX GeomFX;
        public Vector4 HighlightColorAlpha;
        public Vector4 HueColor;


        #region IDisposable Members
        public virtual void Dispose()
        {

        }

        #endregion

        /// <summary>
        /// Defaults to opaque white; the W component is the alpha that IsDisabledOrAlphaIsZero
        /// tests.
        /// </summary>
        protected Vector4 m_GeomColor = new Vector4(1, 1, 1, 1);
        public Vector4 GeomColor
        {
            get { return m_GeomColor; }
            set { m_GeomColor = value; }
        }
        protected bool m_ReceiveShadow;
        protected string m_MaterialRefName;
        protected BrainMaterial m_Material;
        protected bool m_Instanced = false;


        protected BrainEffect m_FrameShader = null;
        /// <summary>
        /// Private and not copied by the clone constructor, so a clone always starts with wireframe
        /// off.
        /// </summary>
        private bool m_Wireframe = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="Geom"/> class.
        /// </summary>
        public Geom() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Geom"/> class.
        /// </summary>
        /// <param name="clone">The clone.</param>
        public Geom(Geom clone)
        {
            // Copies by reference, so the clone shares the buffers and material of its source.
            // World matrix, skin matrices, AABB, Enabled, GeomColor, frame shader, vertex and
            // index arrays, GeomFX and culling flags are not copied and keep their field defaults.
            m_CastShadow = clone.m_CastShadow;
            m_ReceiveShadow = clone.m_ReceiveShadow;
            m_GeomInfo = clone.m_GeomInfo;
            m_Material = clone.m_Material;
            m_VertexBuffer = clone.m_VertexBuffer;
            m_IndexBuffer = clone.m_IndexBuffer;
            m_MaterialRefName = clone.m_MaterialRefName;
            m_Name = clone.m_Name;
            m_ImprovedAlphaBlending = clone.m_ImprovedAlphaBlending;
            m_SpecialObject = clone.m_SpecialObject;
            HighlightColorAlpha = clone.HighlightColorAlpha;
            this.HueColor = clone.HueColor;

            mGeometryDataIndex = clone.mGeometryDataIndex;

            // The lighting material is deep-copied through its copy constructor, so each clone
            // holds separate lighting state; a null source leaves the clone's field null.
            if (clone.m_LightingMaterial != null)
            {
                m_LightingMaterial = new LightingMaterial(clone.m_LightingMaterial);
            }
        }

        /// <summary>
        /// Determines whether [is disabled or alpha is zero].
        /// </summary>
        /// <returns></returns>
        public bool IsDisabledOrAlphaIsZero()
        {
            // Either condition alone is enough; disabled geometry returns true whatever its alpha
            // is.
            if (m_Enabled == false)
            {
                return true;
            }

            // This is an exact comparison, so an alpha of 0.001 returns false.
            if (m_GeomColor.W == 0)
            {
                return true;
            }
            return false;
        }
        public abstract Geom Clone();


        #region OnDeserialize / HasAlpha / Update / BindParameters / GetWorldMatrix
        /// <summary>
        /// Called when [deserialize].
        /// </summary>
        public virtual void OnDeserialize()
        {
            // Only the lighting material needs post-deserialization work here; geometry without
            // one does nothing.
            if (m_LightingMaterial != null)
            {
                m_LightingMaterial.OnDeserialize();
            }
        }

        /// <summary>
        /// Determines whether has alpha.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if has alpha; otherwise, <c>false</c>.
        /// </returns>
        public bool HasAlpha()
        {
            // The result depends only on the material's AlphaBlending flag; a null material gives
            // false, and GeomColor alpha is not considered.
            if (m_Material != null)
            {
                if (m_Material.AlphaBlending)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        public virtual void Update(BrainTime time)
        {
            // Goes through the LightingMaterial property rather than the field; both return the
            // same reference.
            if (LightingMaterial != null)
            {
                LightingMaterial.BuildLightingCache();
            }
        }
        /// <summary>
        /// Binds the parameters.
        /// </summary>
        /// <param name="shader">The shader.</param>
        /// <param name="shader_semantics">The shader_semantics.</param>
        public virtual void BindParameters(BrainEffect shader, BrainEffectSemantic[] shader_semantics)
        {
            // Without a lighting material no light parameters are written to the shader.
            if (m_LightingMaterial != null)
            {
                m_LightingMaterial.UploadAllLights(shader, shader_semantics);
            }
        }

        /// <summary>
        /// Gets the world matrix.
        /// </summary>
        /// <returns></returns>
        public virtual Matrix GetWorldMatrix()
        {
            // The base returns identity and ignores m_WorldMatrix; subclasses override this to
            // supply a real transform.
            return Matrix.Identity;
        }

        /// <summary>
        /// Gets the skin matrices.
        /// </summary>
        /// <returns></returns>
        public virtual Matrix[] GetSkinMatrices()
        {
            // The base returns null rather than m_SkinMatrices; only overriding classes provide
            // skin matrices here.
            return null;
        }
        #endregion
        /// <summary>
        /// Reads the geometry.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public virtual void Read(ContentReader reader)
        {
            // TOKEN starts as null so the first pass matches nothing and only reads the first
            // token. For a stream "TOKEN_NAME_BEGIN", "Box", "TOKEN_GEOM_END", pass one reads the
            // name token, pass two stores "Box" in m_Name and reads the end token, and the loop
            // exits. Fields whose token is absent keep their current values.
            string TOKEN = null;
            do
            {
                if (TOKEN == "TOKEN_NAME_BEGIN")
                {
                    m_Name = reader.ReadString();
                }

                if (TOKEN == "TOKEN_SHADOW_PARAMS_BEGIN")
                {
                    m_ReceiveShadow = reader.ReadBoolean();
                    m_CastShadow = reader.ReadBoolean();
                }
                if (TOKEN == "TOKEN_DRAWCALL_BEGIN")
                {
                    // A new DrawCallParams is created, then eight Int32 values are read in this
                    // fixed order, so the order must match the writer exactly. Enum fields are
                    // cast straight from the integers without range checks.
                    m_GeomInfo = new DrawCallParams();
                    m_GeomInfo.BaseVertex = reader.ReadInt32();
                    m_GeomInfo.IndexCount = reader.ReadInt32();
                    m_GeomInfo.DrawType = (GeomDrawType)reader.ReadInt32();
                    m_GeomInfo.MinVertexIndex = reader.ReadInt32();
                    m_GeomInfo.PrimCount = reader.ReadInt32();
                    m_GeomInfo.Type = (PrimitiveType)reader.ReadInt32();
                    m_GeomInfo.StartIndex = reader.ReadInt32();
                    m_GeomInfo.VertexCount = reader.ReadInt32();
                }
                if (TOKEN == "TOKEN_MATERIALREF_BEGIN")
                {
                    m_MaterialRefName = reader.ReadString();
                }
                // The read sits at the end of the loop so a token is checked only after the
                // payload of the previous one has been consumed.
                TOKEN = reader.ReadString();
            } while (TOKEN != "TOKEN_GEOM_END");
        }

        /// <summary>
        /// Internal, so only engine code in this assembly reaches the render item.
        /// </summary>
        internal BrainRenderGeometryItem RenderItem { get { return mRenderItem; } }

        public bool RequiresFilling
        {
            get { return mRequiresFilling; }
            set { mRequiresFilling = value; }
        }

        public Int32 GeometryDataIndex
        {
            get { return mGeometryDataIndex; }
            set { mGeometryDataIndex = value; }
        }
        public Matrix[] SkinMatrices
        {
            get { return m_SkinMatrices; }
            set { m_SkinMatrices = value; }
        }
        public BoundingBox AABB
        {
            get { return mAABB; }
            set { mAABB = value; }
        }
        public Matrix WorldMatrix
        {
            get { return m_WorldMatrix; }
            set { m_WorldMatrix = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [cast_ shadow].
        /// </summary>
        /// <value><c>true</c> if [cast_ shadow]; otherwise, <c>false</c>.</value>
        public bool CastShadow
        {
            get { return m_CastShadow; }
            set { m_CastShadow = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [receive_ shadow].
        /// </summary>
        /// <value><c>true</c> if [receive_ shadow]; otherwise, <c>false</c>.</value>
        public bool ReceiveShadow
        {
            get { return m_ReceiveShadow; }
            set { m_ReceiveShadow = value; }
        }
        /// <summary>
        /// Gets or sets the name of the material_ ref_.
        /// </summary>
        /// <value>The name of the material_ ref_.</value>
        public string MaterialRefName
        {
            get { return m_MaterialRefName; }
            set { m_MaterialRefName = value; }
        }
        public BrainMaterial BrainMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>
        /// Read-only from outside; only subclasses can change it through the protected m_Instanced
        /// field.
        /// </summary>
        public bool Instanced
        {
            get { return m_Instanced; }
        }
        public BrainEffect FrameShader
        {
            get { return m_FrameShader; }
            set { m_FrameShader = value; }
        }
        public bool Wireframe
        {
            get { return m_Wireframe; }
            set { m_Wireframe = value; }
        }
        protected IndexBuffer m_IndexBuffer;
        protected VertexBuffer m_VertexBuffer;
        protected DrawCallParams m_GeomInfo;
        /// <summary>
        /// Gets or sets the index buffer.
        /// </summary>
        /// <value>The index buffer.</value>
        public IndexBuffer IndexBuffer
        {
            get { return m_IndexBuffer; }
            set { m_IndexBuffer = value; }
        }
        /// <summary>
        /// Gets or sets the vertex buffer.
        /// </summary>
        /// <value>The vertex buffer.</value>
        public VertexBuffer VertexBuffer
        {
            get { return m_VertexBuffer; }
            set { m_VertexBuffer = value; }
        }
        public DrawCallParams DrawCallParams
        {
            get { return m_GeomInfo; }
            set { m_GeomInfo = value; }
        }

        protected bool m_Enabled = true;
        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// Always the inverse of Enabled; there is no separate disabled state.
        /// </summary>
        public bool Disabled { get { return !m_Enabled; } }
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        /// <summary>
        /// Typed as Array so subclasses can store vertex arrays of any element type.
        /// </summary>
        protected Array m_Vertices;
        public Array Vertices
        {
            get { return m_Vertices; }
            set { m_Vertices = value; }
        }
        protected Array m_Indices;
        public Array Indices
        {
            get { return m_Indices; }
            set { m_Indices = value; }
        }
        /// <summary>
        /// Each subclass chooses and assigns its own m_FrameShader.
        /// </summary>
        public abstract void AssignFrameShader();
        protected LightingMaterial m_LightingMaterial = null;
        public LightingMaterial LightingMaterial
        {
            get { return m_LightingMaterial; }
            set { m_LightingMaterial = value; }
        }
        public abstract float GetDistanceFromCamera();
        /// <summary>
        /// Public fields with no property; the clone constructor does not copy them, so each clone
        /// starts unculled.
        /// </summary>
        public bool Culled=false;
        public bool ShadowCameraCulled=false;

        protected bool m_ImprovedAlphaBlending = false;
        public bool ImprovedAlphaBlending
        {
            get { return m_ImprovedAlphaBlending; }
            set { m_ImprovedAlphaBlending = value; }
        }

        private bool m_SpecialObject = false;
        public bool SpecialObject
        {
            get { return m_SpecialObject; }
            set { m_SpecialObject = value; }
        }

        //Used for rendering into a hardware buffer
        internal abstract void FillRenderBuffer(BrainRenderGeometryItem c, Int32 buffer_index);
        /// <summary>
        /// The shadow path fills the same render-item type as the main pass, with its own buffer
        /// index.
        /// </summary>
        internal abstract void FillShadowBuffer(BrainRenderGeometryItem c, Int32 buffer_index);

        /// <summary>
        /// This parameterless overload has no render item or index, so each subclass decides where
        /// the data goes.
        /// </summary>
        internal abstract void FillRenderBuffer();
        public abstract void Render();
    }

}
