/*
 * Places a piece of collision geometry in the world with a matrix and answers containment queries
 * against it. The sphere test moves the local AABB corners into world space. The point tests move
 * the point into local space with the inverse matrix and compare it against the stored shape data.
 * The Newton handles and offset matrix are only stored and exposed here.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics
{
    public class GeometryBody
    {
        private Matrix m_Matrix = Matrix.Identity;
        string m_Name;
        BrainGeometryInfo m_GeometryInfo;
        /// <summary>
        /// Protected so derived types can set these; this class only exposes them read-only.
        /// </summary>
        protected int m_AABBNewtonPtr;
        protected int m_SphereNewtonPtr;
        protected int m_CylinderNewtonPtr;
        protected int m_TriangleMeshNewtonPtr;

        Matrix m_NewtonOffsetMatrix = Matrix.Identity;

        bool m_Enabled = true;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public Matrix Matrix
        {
            get { return m_Matrix; }
            set { m_Matrix = value; }
        }
        public Matrix NewtonOffsetMatrix
        {
            get { return m_NewtonOffsetMatrix; }
            set { m_NewtonOffsetMatrix = value; }
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
        public bool Disabled
        {
            get { return !m_Enabled; }
        }

        public BrainGeometryInfo GeometryInfo
        {
            get { return m_GeometryInfo; }
            set { m_GeometryInfo = value; }
        }

        public int AABBNewtonPtr
        {
            get { return m_AABBNewtonPtr; }
        }

        public int SphereNewtonPtr
        {
            get { return m_SphereNewtonPtr; }
        }

        public int CylinderNewtonPtr
        {
            get { return m_CylinderNewtonPtr; }
        }

        public int TriangleMeshNewtonPtr
        {
            get { return m_TriangleMeshNewtonPtr; }
        }


        public GeometryBody()
        {
            

        }
        public GeometryBody(BrainGeometryInfo info)
        {
            m_GeometryInfo = info;

            Matrix m = Matrix.CreateRotationZ(MathHelper.ToRadians(90));


        }

        public void Dispose()
        {
            
        }


        

        

        /// <summary>
        /// Builds a world box from the two transformed AABB corners and returns true unless the
        /// sphere lies fully outside, so touching or overlapping counts.
        /// </summary>
        public bool ContainsSphere(Vector3 point, float radius, GeometryType geometry_to_test_with)
        {
            Vector3 vMin = Vector3.Transform(m_GeometryInfo.AABB.Minimum, m_Matrix);
            Vector3 vMax = Vector3.Transform(m_GeometryInfo.AABB.Maximum, m_Matrix);
            BoundingBox bbox = new BoundingBox(vMin, vMax);
            BoundingSphere bsphere = new BoundingSphere(point, radius);
            ContainmentType resType = bbox.Contains(bsphere);
            if (resType == ContainmentType.Disjoint)
                return false;
            return true;
        }

        /// <summary>
        /// Tested in local space: the distance to the axis, then the height above the base.
        /// </summary>
        public bool CylinderContainsPoint(Vector3 point)
        {
            // Inverting the world matrix brings the point into local space, where the cylinder
            // data is given.
            Vector3 transformedPoint = Vector3.Transform(point, Matrix.Invert(m_Matrix));
            // Using the point's own Y for the center measures only horizontal distance. Example:
            // center (0,0,0), radius 1, height 2, local point (0.5, 2.5, 0): 0.5 passes, but 2.5
            // is above 2, so false.
            float distance = Vector3.Distance(new Vector3(m_GeometryInfo.Cylinder.Center.X, transformedPoint.Y, m_GeometryInfo.Cylinder.Center.Z), transformedPoint);
            if (distance > m_GeometryInfo.Cylinder.Radius)
                return false;
            // The cylinder runs from Center.Y up to Center.Y + Height, and points exactly on
            // either end or on the radius count as inside.
            if (transformedPoint.Y > m_GeometryInfo.Cylinder.Center.Y + m_GeometryInfo.Cylinder.Height)
                return false;
            if (transformedPoint.Y < m_GeometryInfo.Cylinder.Center.Y)
                return false;
            return true;

        }

        public bool AABBContainsPoint(Vector3 point)
        {
            // Same local-space step as the cylinder test, then the AABB's own ContainsPoint
            // decides.
            Vector3 transformedPoint = Vector3.Transform(point, Matrix.Invert(m_Matrix));
            return m_GeometryInfo.AABB.ContainsPoint(transformedPoint);
        } 
    }
}
