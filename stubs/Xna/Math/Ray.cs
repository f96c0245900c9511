// Stand-in for XNA Game Studio 3.1: math (Ray).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Ray, there is no ToString override and no Plane or BoundingFrustum
    /// intersection.
    /// </summary>
    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        public float? Intersects(BoundingBox box) { return box.Intersects(this); }
        public float? Intersects(BoundingSphere sphere) { return sphere.Intersects(this); }

        public static bool operator ==(Ray a, Ray b) { return a.Position == b.Position && a.Direction == b.Direction; }
        public static bool operator !=(Ray a, Ray b) { return !(a == b); }
        public bool Equals(Ray other) { return this == other; }
        public override bool Equals(object obj) { return obj is Ray && this == (Ray)obj; }
        public override int GetHashCode() { return Position.GetHashCode() + Direction.GetHashCode(); }
    }
}
