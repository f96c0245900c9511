// Stand-in for XNA Game Studio 3.1: math (Matrix; row vectors, right-handed).
using System;
using NM = System.Numerics.Matrix4x4;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// System.Numerics.Matrix4x4 stores the same sixteen floats in the same row-vector order, so
    /// each call is handed to it. Unlike XNA's Matrix, only Forward and Translation of its vector
    /// properties exist, and Transpose, Decompose and the +, - and / operators are absent.
    /// </summary>
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return Num.X(NM.Identity); } }

        public Vector3 Forward { get { return new Vector3(-M31, -M32, -M33); } set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; } }
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }

        public static Matrix CreateTranslation(Vector3 position) { return Num.X(NM.CreateTranslation(Num.N(position))); }
        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition) { return Num.X(NM.CreateTranslation(xPosition, yPosition, zPosition)); }
        public static Matrix CreateScale(float xScale, float yScale, float zScale) { return Num.X(NM.CreateScale(xScale, yScale, zScale)); }
        public static Matrix CreateRotationX(float radians) { return Num.X(NM.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return Num.X(NM.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return Num.X(NM.CreateRotationZ(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return Num.X(NM.CreateFromAxisAngle(Num.N(axis), angle)); }
        public static Matrix CreateFromQuaternion(Quaternion quaternion) { return Num.X(NM.CreateFromQuaternion(Num.N(quaternion))); }
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) { return Num.X(NM.CreateFromYawPitchRoll(yaw, pitch, roll)); }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return Num.X(NM.CreateLookAt(Num.N(cameraPosition), Num.N(cameraTarget), Num.N(cameraUpVector)));
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return Num.X(NM.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }
        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            return Num.X(NM.CreateOrthographic(width, height, zNearPlane, zFarPlane));
        }

        public static Matrix Invert(Matrix matrix)
        {
            NM result;
            NM.Invert(Num.N(matrix), out result);
            return Num.X(result);
        }

        public static Matrix Multiply(Matrix matrix1, Matrix matrix2) { return Num.X(Num.N(matrix1) * Num.N(matrix2)); }
        public static void Multiply(ref Matrix matrix1, ref Matrix matrix2, out Matrix result) { result = Num.X(Num.N(matrix1) * Num.N(matrix2)); }
        public static Matrix Lerp(Matrix matrix1, Matrix matrix2, float amount) { return Num.X(NM.Lerp(Num.N(matrix1), Num.N(matrix2), amount)); }
        public static void Lerp(ref Matrix matrix1, ref Matrix matrix2, float amount, out Matrix result) { result = Lerp(matrix1, matrix2, amount); }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2) { return Num.X(Num.N(matrix1) * Num.N(matrix2)); }
        public static bool operator ==(Matrix matrix1, Matrix matrix2) { return Num.N(matrix1) == Num.N(matrix2); }
        public static bool operator !=(Matrix matrix1, Matrix matrix2) { return !(matrix1 == matrix2); }

        public bool Equals(Matrix other) { return this == other; }
        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode() { return Num.N(this).GetHashCode(); }
    }
}
