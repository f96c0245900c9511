using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Physics
{
    /// <summary>
    /// A circle in the XZ plane around the centre, stored as point_count outline points. Setting
    /// Radius regenerates the points, which also discards any earlier Transform.
    /// </summary>
    public class Circle
    {
        private Vector3 m_Center = Vector3.Zero;
        /// <summary>
        /// aktueller Radius in welt
        /// </summary>
        private float m_Radius = 3.0f;
        public float Radius
        {
            get { return m_Radius; }
            set
            {
                m_Radius = value;
                CalculateCircle();
            }
        }
        /// <summary>
        /// aktuelle Position in World
        /// </summary>
        private Vector3[] m_Points = null;
        public Vector3[] Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }
        /// <summary>
        /// wieviele Eckpunkte
        /// </summary>
        private int m_Quality = 25;



        public Circle(Vector3 center, float radius, int point_count)
        {
            m_Center = center;
            m_Radius = radius;
            m_Quality = point_count;
            // The array length must equal m_Quality. A point count of 0 makes the angle step
            // infinite and leaves no points.
            m_Points = new Vector3[point_count];
            CalculateCircle();
        }
        /// <summary>
        /// Benutzerdefiniert transformieren
        /// </summary>
        /// <param name="matrix"></param>
        public void Transform(Matrix matrix)
        {
            for (int i = 0; i < m_Points.Length; i++)
                m_Points[i] = Vector3.Transform(m_Points[i], matrix);
        }

        /// <summary>
        /// Kreis um Center generieren
        /// </summary>
        private void CalculateCircle()
        {
            // The angle step is a full turn divided by the point count. With 4 points, the points
            // sit at 0°, 90°, 180° and 270°, starting on +Z.
            double deg = 2.0 * Math.PI / m_Quality;

            for (int i = 0; i < m_Quality; i++)
            {
                m_Points[i].X = (float)(m_Radius * (Math.Sin(deg * i)) + m_Center.X);
                // Y is always set to 0 rather than to the centre's Y, so the outline lies on the
                // world ground plane.
                m_Points[i].Y = 0;
                m_Points[i].Z = (float)(m_Radius * (Math.Cos(deg * i)) + m_Center.Z);
            }
        }
        /// <summary>
        /// ueberprueft ob ein Punkt im Kreis ist
        /// </summary>
        /// <param name="point">zu checkender punkt in world</param> 
        public bool ContainsPoint(Vector3 point)
        {
            // The containment test uses the full 3D distance to the centre, including Y. It
            // ignores the outline points and any Transform applied to them.
            float distanceToCenter = Vector3.Distance(point, m_Center);
            if (distanceToCenter <= Radius) return true;
            else return false;
        }
    }
}
