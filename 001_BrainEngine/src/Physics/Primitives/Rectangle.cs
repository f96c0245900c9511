/*
 * A four-corner shape in 3D space, stored as an array of Vector3 with one named property per
 * corner. The corners are ordered bottom-left, top-left, top-right, bottom-right at indices 0 to
 * 3. Each corner is set on its own, so nothing keeps them flat or square.
 */
using Microsoft.Xna.Framework;


namespace BrainEngine.Physics.Primitives
{
    public class Rectangle
    {
        public Vector3 BottomLeft
        {
            get
            {
                return m_Points[0];
            }
            set
            {
                m_Points[0] = value;
            }
        }

        public Vector3 TopLeft
        {
            get
            {
                return m_Points[1];
            }
            set
            {
                m_Points[1] = value;
            }
        }

        public Vector3 TopRight
        {
            get
            {
                return m_Points[2];
            }
            set
            {
                m_Points[2] = value;
            }
        }

        public Vector3 BottomRight
        {
            get
            {
                return m_Points[3];
            }
            set
            {
                m_Points[3] = value;
            }
        }

        /// <summary>
        /// Always four entries, each a zero vector until it is set.
        /// </summary>
        Vector3[] m_Points = new Vector3[4];
    }


}
