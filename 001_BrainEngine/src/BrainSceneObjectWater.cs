#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using BrainEngine.BrainGraphics;
using BrainEngine.BrainGraphics.VertexFormat;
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
        protected Matrix m_Matrix;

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
        /// The copy constructor does not create m_GeomWater, so calling Update on a copy finds no
        /// geometry.
        /// </summary>
        public BrainSceneObjectWater(BrainSceneObjectWater clone)
            : base(clone)
        {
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
        }

        public override void OnRemoveFromScene()
        {
            base.OnRemoveFromScene();
        }

        /// <summary>
        /// The water geometry takes this object's cull state each frame before it updates.
        /// </summary>
        public override void Update(BrainTime time)
        {
            m_GeomWater.Culled = Culled;
            m_GeomWater.Update(time);
        }
        #endregion
    }
}
