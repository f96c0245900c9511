using System.Linq;
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics
{
    /// <summary>
    /// Represents a Sphere that is defined by a Center and a radius.
    /// </summary>
    public class Sphere
    {
        #region Fields

        /// <summary>
        /// Defines the Center of the sphere.
        /// </summary>
        private Vector3 m_Center;

        /// <summary>
        /// Defines the length of the radius.Is the half the distance from the 2 farthest points.
        /// </summary>
        private float m_Radius;

        #endregion

        #region Properties

        /// <summary>
        /// Defines the center of the sphere.Is the center of the AABB it was built from.
        /// </summary>
        public Vector3 Center
        {
            get { return m_Center; }
        }

        /// <summary>
        /// Defines the length of the radius.Is the half the distance from the 2 farthest points.
        /// </summary>
        public float Radius
        {
            get { return m_Radius; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Creates an instance of Sphere, built by an AABB.
        /// </summary>
        /// <param name="aabb">An AABB defining the bounds of this Sphere.</param>
        public Sphere(AxisAlignedBoundingBox aabb)
        {
            // The center is the box midpoint, e.g. min (0,0,0) and max (2,4,4) give (1,2,2).
            m_Center.X = aabb.Minimum.X + ((aabb.Maximum.X - aabb.Minimum.X) / 2.0f);
            m_Center.Y = aabb.Minimum.Y + ((aabb.Maximum.Y - aabb.Minimum.Y) / 2.0f);
            m_Center.Z = aabb.Minimum.Z + ((aabb.Maximum.Z - aabb.Minimum.Z) / 2.0f);

            // Half the box diagonal, so the sphere encloses every corner of the box. In the
            // example the diagonal is 6 and the radius 3.
            this.m_Radius = (Vector3.Distance(aabb.Maximum, aabb.Minimum) / 2.0f);
        }

        #endregion

        #region Intersection Functions

        /// <summary>
        /// Determines if this instance is intersecting with an other Sphere.
        /// </summary>
        /// <param name="sphere">Specifies the target Sphere to compare this instance with.</param>
        /// <returns>A data container, indicating the result of the operation.</returns>
        public IntersectionInfo IntersectsWithSphere(Sphere sphere)
        {
            Vector3 disVector = sphere.Center - Center;
            float radiusSum = Radius + sphere.Radius;

            // Comparing squared lengths avoids a square root. Spheres that just touch, at a
            // distance equal to the radius sum, count as intersecting.
            if (disVector.LengthSquared() <= radiusSum * radiusSum)
                return new IntersectionInfo(true);
            else
                return new IntersectionInfo(false);
        }


        #endregion
    }
}
