/*
 * Holds a 2D object's position, depth and size as plain settable values, with depth starting at
 * 0.5 and the rest at zero. The properties read and write the protected fields directly, with no
 * checks or drawing here.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine.Interface
{
    /// <summary>
    /// An object that is rendered in 2D.
    /// </summary>
    public class Sprite
    {
        protected float m_X;
        protected float m_Y;
        protected float m_Z = .5f;
        protected float m_Width;
        protected float m_Height;
        #region Instance Functions
        #endregion
        #region Public Variables
        public float X { get { return m_X; } set { m_X = value; } }
        public float Y { get { return m_Y; } set { m_Y = value; } }
        public float Z { get { return m_Z; } set { m_Z = value; } }
        public float Width { get { return m_Width; } set { m_Width = value; } }
        public float Height { get { return m_Height; } set { m_Height = value; } }
        #endregion
    }
}
