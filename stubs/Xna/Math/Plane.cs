// Stand-in for XNA Game Studio 3.1: math (Plane; Normal.p + D = 0).
using System;
using NP = System.Numerics.Plane;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Plane, there is no ToString override and no Dot, DotCoordinate or Intersects
    /// method.
    /// </summary>
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;

        public Plane(float a, float b, float c, float d) { Normal = new Vector3(a, b, c); D = d; }
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3) { this = Num.X(NP.CreateFromVertices(Num.N(point1), Num.N(point2), Num.N(point3))); }

        public void Normalize() { this = Num.X(NP.Normalize(Num.N(this))); }

        public static bool operator ==(Plane a, Plane b) { return a.Normal == b.Normal && a.D == b.D; }
        public static bool operator !=(Plane a, Plane b) { return !(a == b); }
        public bool Equals(Plane other) { return this == other; }
        public override bool Equals(object obj) { return obj is Plane && this == (Plane)obj; }
        public override int GetHashCode() { return Normal.GetHashCode() + D.GetHashCode(); }
    }
}
