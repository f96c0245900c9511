// Stand-in for XNA Game Studio 3.1: math (bridge to System.Numerics, which shares XNA's layout and conventions).
using System.Runtime.CompilerServices;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// XNA has no such class; Unsafe.As reinterprets each struct's bytes as its System.Numerics
    /// twin, so field layouts must match.
    /// </summary>
    internal static class Num
    {
        public static N.Vector2 N(Vector2 v) { return Unsafe.As<Vector2, N.Vector2>(ref v); }
        public static N.Vector3 N(Vector3 v) { return Unsafe.As<Vector3, N.Vector3>(ref v); }
        public static N.Matrix4x4 N(Matrix m) { return Unsafe.As<Matrix, N.Matrix4x4>(ref m); }
        public static N.Quaternion N(Quaternion q) { return Unsafe.As<Quaternion, N.Quaternion>(ref q); }
        public static N.Plane N(Plane p) { return Unsafe.As<Plane, N.Plane>(ref p); }

        public static Vector2 X(N.Vector2 v) { return Unsafe.As<N.Vector2, Vector2>(ref v); }
        public static Vector3 X(N.Vector3 v) { return Unsafe.As<N.Vector3, Vector3>(ref v); }
        public static Vector4 X(N.Vector4 v) { return Unsafe.As<N.Vector4, Vector4>(ref v); }
        public static Matrix X(N.Matrix4x4 m) { return Unsafe.As<N.Matrix4x4, Matrix>(ref m); }
        public static Quaternion X(N.Quaternion q) { return Unsafe.As<N.Quaternion, Quaternion>(ref q); }
        public static Plane X(N.Plane p) { return Unsafe.As<N.Plane, Plane>(ref p); }
    }
}
