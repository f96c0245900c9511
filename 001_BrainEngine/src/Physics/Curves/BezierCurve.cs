/*
 * Samples a cubic Bezier curve into a fixed number of points, where the two control points are
 * given as offsets from the start and end points. Create stores the inputs and calls
 * GenerateCurve; changing a property afterwards leaves Points unchanged until GenerateCurve is
 * called again.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics.Curves
{
    public class BezierCurve
    {
        Vector3 m_StartPoint;
        Vector3 m_EndPoint;
        Vector3 m_StartPointController;
        Vector3 m_EndPointController;
        Vector3[] m_Points;
        int m_PointCount;

        public Vector3 StartPoint { get { return m_StartPoint; } set { m_StartPoint = value; } }
        public Vector3 EndPoint { get { return m_EndPoint; } set { m_EndPoint = value; } }
        public Vector3 StartPointController { get { return m_StartPointController; } set { m_StartPointController = value; } }
        public Vector3 EndPointController { get { return m_EndPointController; } set { m_EndPointController = value; } }
        public Vector3[] Points { get { return m_Points; } set { m_Points = value; } }
        public int PointCount { get { return m_PointCount; } set { m_PointCount = value; } }

        /// <summary>
        /// Walks ratio from 1 down to 0 in equal steps and evaluates the Bernstein form with t = 1
        /// - ratio, so the first point is the start point and the last is the end point.
        /// </summary>
        public void GenerateCurve()
        {
            float ratio = 1.0f;
            float t = 1.0f - ratio;

            // Control points are offsets, so a start at (0,0,0) with controller (0,5,0) gives
            // control point (0,5,0).
            Vector3 p1 = m_StartPoint + m_StartPointController;
            Vector3 p2 = m_EndPoint + m_EndPointController;

            m_Points = new Vector3[m_PointCount];

            for (int i = 0; i < m_PointCount; i++)
            {
                m_Points[i].X = m_StartPoint.X * ratio * ratio * ratio + p1.X * 3 * ratio * ratio * t + p2.X * 3 * ratio * t * t + m_EndPoint.X * t * t * t;
                m_Points[i].Y = m_StartPoint.Y * ratio * ratio * ratio + p1.Y * 3 * ratio * ratio * t + p2.Y * 3 * ratio * t * t + m_EndPoint.Y * t * t * t;
                m_Points[i].Z = m_StartPoint.Z * ratio * ratio * ratio + p1.Z * 3 * ratio * ratio * t + p2.Z * 3 * ratio * t * t + m_EndPoint.Z * t * t * t;

                // With PointCount 3, ratio takes 1, 0.5, 0; the middle point is 0.125 start +
                // 0.375 p1 + 0.375 p2 + 0.125 end. With PointCount 1, only the start point is
                // written before the loop ends.
                ratio -= 1.0f / (m_PointCount - 1.0f);
                t = 1.0f - ratio;
            }
        }

        public void Create(Vector3 start_point, Vector3 end_point, Vector3 start_point_controller, Vector3 end_point_controller, int point_count)
        {
            m_StartPoint = start_point;
            m_EndPoint = end_point;
            m_StartPointController = start_point_controller;
            m_EndPointController = end_point_controller;
            m_PointCount = point_count;

            GenerateCurve();
        }
    }
}
