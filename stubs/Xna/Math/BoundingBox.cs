// Stand-in for XNA Game Studio 3.1: math (BoundingBox).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the intersection and containment tests are kept, while XNA's BoundingBox also offers
    /// GetCorners, CreateMerged, CreateFromPoints, CreateFromSphere and the frustum overloads.
    /// </summary>
    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        public bool Intersects(BoundingBox box)
        {
            return !(Max.X < box.Min.X || Min.X > box.Max.X || Max.Y < box.Min.Y || Min.Y > box.Max.Y || Max.Z < box.Min.Z || Min.Z > box.Max.Z);
        }

        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 clamped = Vector3.Min(Vector3.Max(sphere.Center, Min), Max);
            return Vector3.DistanceSquared(sphere.Center, clamped) <= sphere.Radius * sphere.Radius;
        }

        public PlaneIntersectionType Intersects(Plane plane)
        {
            // The corner farthest behind the plane and the corner farthest in front of it.
            Vector3 back, front;
            back.X = plane.Normal.X >= 0f ? Min.X : Max.X; front.X = plane.Normal.X >= 0f ? Max.X : Min.X;
            back.Y = plane.Normal.Y >= 0f ? Min.Y : Max.Y; front.Y = plane.Normal.Y >= 0f ? Max.Y : Min.Y;
            back.Z = plane.Normal.Z >= 0f ? Min.Z : Max.Z; front.Z = plane.Normal.Z >= 0f ? Max.Z : Min.Z;
            if (Vector3.Dot(plane.Normal, back) + plane.D > 0f)
                return PlaneIntersectionType.Front;
            if (Vector3.Dot(plane.Normal, front) + plane.D < 0f)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public float? Intersects(Ray ray)
        {
            float tmin = 0f, tmax = float.MaxValue;
            if (!Slab(ray.Position.X, ray.Direction.X, Min.X, Max.X, ref tmin, ref tmax)) return null;
            if (!Slab(ray.Position.Y, ray.Direction.Y, Min.Y, Max.Y, ref tmin, ref tmax)) return null;
            if (!Slab(ray.Position.Z, ray.Direction.Z, Min.Z, Max.Z, ref tmin, ref tmax)) return null;
            return tmin;
        }

        private static bool Slab(float position, float direction, float min, float max, ref float tmin, ref float tmax)
        {
            if (Math.Abs(direction) < 1e-06f)
                return position >= min && position <= max;
            float t1 = (min - position) / direction;
            float t2 = (max - position) / direction;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box))
                return ContainmentType.Disjoint;
            if (Min.X <= box.Min.X && box.Max.X <= Max.X && Min.Y <= box.Min.Y && box.Max.Y <= Max.Y && Min.Z <= box.Min.Z && box.Max.Z <= Max.Z)
                return ContainmentType.Contains;
            return ContainmentType.Intersects;
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            if (!Intersects(sphere))
                return ContainmentType.Disjoint;
            Vector3 c = sphere.Center;
            float r = sphere.Radius;
            if (Min.X + r <= c.X && c.X <= Max.X - r && Max.X - Min.X > r
                && Min.Y + r <= c.Y && c.Y <= Max.Y - r && Max.Y - Min.Y > r
                && Min.Z + r <= c.Z && c.Z <= Max.Z - r && Max.Z - Min.Z > r)
                return ContainmentType.Contains;
            return ContainmentType.Intersects;
        }

        public ContainmentType Contains(Vector3 point)
        {
            if (Min.X <= point.X && point.X <= Max.X && Min.Y <= point.Y && point.Y <= Max.Y && Min.Z <= point.Z && point.Z <= Max.Z)
                return ContainmentType.Contains;
            return ContainmentType.Disjoint;
        }

        public static bool operator ==(BoundingBox a, BoundingBox b) { return a.Min == b.Min && a.Max == b.Max; }
        public static bool operator !=(BoundingBox a, BoundingBox b) { return !(a == b); }
        public bool Equals(BoundingBox other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingBox && this == (BoundingBox)obj; }
        public override int GetHashCode() { return Min.GetHashCode() + Max.GetHashCode(); }
        public override string ToString() { return "{Min:" + Min + " Max:" + Max + "}"; }
    }
}
