/*
 * Holds the triangles of a ground surface, computes their axis-aligned bounds, and builds a
 * triangle octree over them. Callers fill Triangles, then call UpdateBoudingVolume, then
 * CreateOctree, because the octree is built from the bounds computed last.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.Physics
{
    public class Ground
    {
        private List<Triangle> m_Triangles = new List<Triangle>();

        private Vector3 m_MinimumPoint;

        public Vector3 MinimumPoint
        {
            get { return m_MinimumPoint; }
        }

        private Vector3 m_MaximumPoint;

        public Vector3 MaximumPoint
        {
            get { return m_MaximumPoint; }
        }

        public List<Triangle> Triangles
        {
            get { return m_Triangles; }
        }

        private TriangleOctTree m_Octree;

        public TriangleOctTree Octree
        {
            get { return m_Octree; }
        }

        public Ground()
        {
            m_MinimumPoint = Vector3.Zero;
            m_MaximumPoint = Vector3.Zero;
        }
        
        public void UpdateBoudingVolume()
        {
            // Starts from the first vertex so the bounds never include a point outside the mesh;
            // an empty list makes this index throw.
            m_MinimumPoint = m_Triangles[0].Points[0];
            m_MaximumPoint = m_Triangles[0].Points[0];

            foreach (Triangle tri in m_Triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each axis is tracked separately: points (1,5,2) and (3,0,4) give minimum
                    // (1,0,2) and maximum (3,5,4).
                    m_MinimumPoint.X = Math.Min(tri.Points[i].X, m_MinimumPoint.X);
                    m_MinimumPoint.Y = Math.Min(tri.Points[i].Y, m_MinimumPoint.Y);
                    m_MinimumPoint.Z = Math.Min(tri.Points[i].Z, m_MinimumPoint.Z);

                    m_MaximumPoint.X = Math.Max(tri.Points[i].X, m_MaximumPoint.X);
                    m_MaximumPoint.Y = Math.Max(tri.Points[i].Y, m_MaximumPoint.Y);
                    m_MaximumPoint.Z = Math.Max(tri.Points[i].Z, m_MaximumPoint.Z);
                }
            }
        }
        
        public void CreateOctree()
        {
            // Uses the bounds as they stand; without an earlier UpdateBoudingVolume both are still
            // zero from the constructor.
            m_Octree = new TriangleOctTree(m_Triangles.ToArray(), m_MaximumPoint, m_MinimumPoint, 4, 0);
        }

    }


}
