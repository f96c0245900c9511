// Stand-in for XNA Game Studio 3.1: math (BoundingFrustum; planes taken from view * projection, normals pointing out).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the Matrix property and the box containment test are kept, while XNA's BoundingFrustum
    /// also exposes its planes and corners and tests spheres, rays and points.
    /// </summary>
    [Serializable]
    public class BoundingFrustum
    {
        private Matrix mMatrix;
        private readonly Plane[] mPlanes = new Plane[6];

        public BoundingFrustum(Matrix value) { Matrix = value; }

        public Matrix Matrix
        {
            get { return mMatrix; }
            set
            {
                mMatrix = value;
                Matrix m = value;
                mPlanes[0] = new Plane(-m.M13, -m.M23, -m.M33, -m.M43);
                mPlanes[1] = new Plane(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);
                mPlanes[2] = new Plane(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41);
                mPlanes[3] = new Plane(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);
                mPlanes[4] = new Plane(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);
                mPlanes[5] = new Plane(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42);
                for (int i = 0; i < mPlanes.Length; i++)
                    mPlanes[i].Normalize();
            }
        }

        public ContainmentType Contains(BoundingBox box)
        {
            bool intersects = false;
            foreach (Plane plane in mPlanes)
            {
                switch (box.Intersects(plane))
                {
                    case PlaneIntersectionType.Front: return ContainmentType.Disjoint;
                    case PlaneIntersectionType.Intersecting: intersects = true; break;
                }
            }
            return intersects ? ContainmentType.Intersects : ContainmentType.Contains;
        }
    }
}
