// Stand-in for XNA Game Studio 3.1: math (BoundingSphere).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the ray test and the point and sphere containment are kept, while XNA's BoundingSphere
    /// also offers CreateMerged, CreateFromPoints, CreateFromBoundingBox, Transform, and box and
    /// plane tests.
    /// </summary>
    [Serializable]
    public struct BoundingSphere : IEquatable<BoundingSphere>
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            if (radius < 0f)
                throw new ArgumentException("radius");
            Center = center;
            Radius = radius;
        }

        // Expects a normalized ray direction, as XNA does; 0 when the ray starts inside.
        public float? Intersects(Ray ray)
        {
            Vector3 d = Center - ray.Position;
            float distanceSquared = d.LengthSquared();
            float radiusSquared = Radius * Radius;
            if (distanceSquared <= radiusSquared)
                return 0f;
            float along = Vector3.Dot(d, ray.Direction);
            if (along < 0f)
                return null;
            float offSquared = distanceSquared - along * along;
            if (offSquared > radiusSquared)
                return null;
            return along - (float)Math.Sqrt(radiusSquared - offSquared);
        }

        public ContainmentType Contains(Vector3 point)
        {
            return Vector3.DistanceSquared(point, Center) < Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            float distance = Vector3.Distance(Center, sphere.Center);
            if (Radius + sphere.Radius < distance)
                return ContainmentType.Disjoint;
            if (Radius - sphere.Radius < distance)
                return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }

        public static bool operator ==(BoundingSphere a, BoundingSphere b) { return a.Center == b.Center && a.Radius == b.Radius; }
        public static bool operator !=(BoundingSphere a, BoundingSphere b) { return !(a == b); }
        public bool Equals(BoundingSphere other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingSphere && this == (BoundingSphere)obj; }
        public override int GetHashCode() { return Center.GetHashCode() + Radius.GetHashCode(); }
        public override string ToString() { return "{Center:" + Center + " Radius:" + Radius + "}"; }
    }
}
