// Stand-in for XNA Game Studio 3.1: math (Quaternion).
using System;
using System.Globalization;
using NQ = System.Numerics.Quaternion;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Quaternion, this has no component constructor, Identity, Normalize or Slerp;
    /// only the two factory methods and * build rotations.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) { return Num.X(NQ.CreateFromAxisAngle(Num.N(axis), angle)); }
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll) { return Num.X(NQ.CreateFromYawPitchRoll(yaw, pitch, roll)); }

        public static Quaternion operator *(Quaternion quaternion1, Quaternion quaternion2) { return Num.X(Num.N(quaternion1) * Num.N(quaternion2)); }
        public static bool operator ==(Quaternion a, Quaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return this == other; }
        public override bool Equals(object obj) { return obj is Quaternion && this == (Quaternion)obj; }
        public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode() + W.GetHashCode(); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            return string.Format(c, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X.ToString(c), Y.ToString(c), Z.ToString(c), W.ToString(c));
        }
    }
}
