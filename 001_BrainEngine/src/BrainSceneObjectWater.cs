#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using BrainEngine.BrainGraphics;
using static BrainEngine.BrainGraphics.VertexFormat;
using BrainEngine.BrainParticleSpace;
using BrainEngine.Graphics;
#endregion
namespace BrainEngine
{
    /// <summary>
    /// Represents A Brain Engine Water 
    /// </summary>
    public class BrainSceneObjectWater : BrainSceneObject
    {
        #region Fields
        protected Matrix m_Matrix = Matrix.Identity;

        /// <summary>
        /// Geom Water
        /// </summary>
        GeomWater m_GeomWater;
        #endregion

        #region Properties
        public Matrix Matrix { get { return m_Matrix; } set { m_Matrix = value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// A new water object builds its own geometry with the default setup and gives it the frame
        /// shader before first use.
        /// </summary>
        public BrainSceneObjectWater()
            : base(BrainSceneObjectType.Water)
        {
            m_GeomWater = new GeomWater();
            m_GeomWater.SetDefault(1);
            m_GeomWater.AssignFrameShader();
        }

        /// <summary>
        /// A copy builds its own geometry as a new water object does, at the source's matrix.
        /// </summary>
        public BrainSceneObjectWater(BrainSceneObjectWater clone)
            : base(clone)
        {
            m_Matrix = clone.m_Matrix;
            m_GeomWater = new GeomWater();
            m_GeomWater.SetDefault(1);
            m_GeomWater.AssignFrameShader();
        }
        #endregion

        #region Methods
        public override void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            base.Read(reader);
        }

        public override void OnInsertToScene()
        {
            base.OnInsertToScene();

            if (!m_IsOnRenderer)
            {
                GraphicDevice.Renderer.DataBuffers.Add(m_GeomWater);
            }

            m_IsOnRenderer = true;
        }

        public override void OnRemoveFromScene()
        {
            base.OnRemoveFromScene();

            if (m_IsOnRenderer)
            {
                GraphicDevice.Renderer.DataBuffers.Remove(m_GeomWater);
            }

            m_IsOnRenderer = false;
        }

        /// <summary>
        /// The water geometry takes this object's matrix and cull state each frame before it
        /// updates.
        /// </summary>
        public override void Update(BrainTime time)
        {
            m_GeomWater.WorldMatrix = m_Matrix;
            m_GeomWater.Culled = Culled;
            m_GeomWater.Update(time);
        }

        /// <summary>
        /// The surface's box, moved by the object's translation and grown by the bias on every
        /// side; true when it lies fully outside the frustum.
        /// </summary>
        public override bool CullTest(ref BrainFrustum frustum, float bias)
        {
            Vector3 tOffset = m_Matrix.Translation;
            Vector3 tBias = new Vector3(bias, bias, bias);
            BoundingBox tBox = new BoundingBox(m_GeomWater.AABB.Min + tOffset - tBias, m_GeomWater.AABB.Max + tOffset + tBias);
            return frustum.Contains(tBox) == ContainmentType.Disjoint;
        }

        public override bool CullTest(ref BrainFrustum frustum)
        {
            return CullTest(ref frustum, 0.0f);
        }

        /// <summary>
        /// As a model does: the shadow pass uses a box grown by 2.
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
    }
}
