// Stand-in for XNA Game Studio 3.1: math (Vector3).
using System;
using System.Globalization;
using NV3 = System.Numerics.Vector3;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector3, there is no One, Down, Left or Backward, no unit vectors, no Lerp,
    /// Clamp, Reflect or TransformNormal, no non-ref Add, and no componentwise vector * or /
    /// operator.
    /// </summary>
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 Forward { get { return new Vector3(0f, 0f, -1f); } }

        public float Length() { return Num.N(this).Length(); }
        public float LengthSquared() { return Num.N(this).LengthSquared(); }
        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 value) { return Num.X(NV3.Normalize(Num.N(value))); }
        public static float Dot(Vector3 vector1, Vector3 vector2) { return NV3.Dot(Num.N(vector1), Num.N(vector2)); }
        public static void Dot(ref Vector3 vector1, ref Vector3 vector2, out float result) { result = Dot(vector1, vector2); }
        public static Vector3 Cross(Vector3 vector1, Vector3 vector2) { return Num.X(NV3.Cross(Num.N(vector1), Num.N(vector2))); }
        public static void Cross(ref Vector3 vector1, ref Vector3 vector2, out Vector3 result) { result = Cross(vector1, vector2); }
        public static float Distance(Vector3 value1, Vector3 value2) { return NV3.Distance(Num.N(value1), Num.N(value2)); }
        public static float DistanceSquared(Vector3 value1, Vector3 value2) { return NV3.DistanceSquared(Num.N(value1), Num.N(value2)); }
        public static void Add(ref Vector3 value1, ref Vector3 value2, out Vector3 result) { result = value1 + value2; }
        public static Vector3 Subtract(Vector3 value1, Vector3 value2) { return value1 - value2; }
        public static void Subtract(ref Vector3 value1, ref Vector3 value2, out Vector3 result) { result = value1 - value2; }
        public static Vector3 Min(Vector3 value1, Vector3 value2) { return Num.X(NV3.Min(Num.N(value1), Num.N(value2))); }
        public static Vector3 Max(Vector3 value1, Vector3 value2) { return Num.X(NV3.Max(Num.N(value1), Num.N(value2))); }
        public static Vector3 Transform(Vector3 position, Matrix matrix) { return Num.X(NV3.Transform(Num.N(position), Num.N(matrix))); }
        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result) { result = Transform(position, matrix); }

        public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.X / d, a.Y / d, a.Z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode(); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            return string.Format(c, "{{X:{0} Y:{1} Z:{2}}}", X.ToString(c), Y.ToString(c), Z.ToString(c));
        }
    }
}
