/*
 * Stores a triangle's three vertices in an array and flattens them for code that takes floats. The
 * struct holds an array reference, so copies share the same points, and a default value has no
 * array.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics
{
    public struct Triangle
    {
        Vector3[] m_Points;

        public Vector3[] Points
        {
            get { return m_Points; }
            set { m_Points = value; }
        }

        public Triangle(Vector3 first_point, Vector3 second_point, Vector3 third_point)
        {
            m_Points = new Vector3[3];

            m_Points[0] = first_point;
            m_Points[1] = second_point;
            m_Points[2] = third_point;
        }

        /// <summary>
        /// Writes x, y, z of each vertex in order as [x0, y0, z0, x1, y1, z1, x2, y2, z2]; a
        /// default Triangle throws here because m_Points is null.
        /// </summary>
        public float[] ConvertToFloatArray()
        {
            float[] result = new float[9];
            result[0] = m_Points[0].X;
            result[1] = m_Points[0].Y;
            result[2] = m_Points[0].Z;

            result[3] = m_Points[1].X;
            result[4] = m_Points[1].Y;
            result[5] = m_Points[1].Z;

            result[6] = m_Points[2].X;
            result[7] = m_Points[2].Y;
            result[8] = m_Points[2].Z;

            return result;
        }

    }
}
