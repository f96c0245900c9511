/*
 * Derives an upright cylinder from an axis-aligned box: centred on the box in X and Z, based at
 * the box bottom, as tall as the box, with a radius of half the XZ diagonal so it encloses the box
 * footprint.
 */
using Microsoft.Xna.Framework;
using BrainEngine.Physics;

namespace BrainEngine.Physics
{
    public class Cylinder
    {
        private Vector3 m_Center;
        public Vector3 Center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }
        private float m_Radius;
        public float Radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }
        private float m_Height;
        public float Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public Cylinder(AxisAlignedBoundingBox aabb)
        {
            m_Center.X = aabb.Minimum.X + (aabb.Maximum.X - aabb.Minimum.X) / 2;
            m_Center.Y = aabb.Minimum.Y + (aabb.Maximum.Y - aabb.Minimum.Y) / 2;
            m_Center.Z = aabb.Minimum.Z + (aabb.Maximum.Z - aabb.Minimum.Z) / 2;

            // This replaces the midpoint Y computed above, so Center marks the base of the
            // cylinder.
            m_Center.Y = aabb.Minimum.Y;
            m_Height = aabb.Maximum.Y - aabb.Minimum.Y;
            // For example, a box 2 by 2 in X and Z has a diagonal of about 2.83, giving a radius
            // of about 1.41.
            m_Radius = Vector3.Distance(new Vector3(aabb.Maximum.X,0, aabb.Maximum.Z),
                new Vector3(aabb.Minimum.X, 0,aabb.Minimum.Z)) / 2;
        }
    }
}
