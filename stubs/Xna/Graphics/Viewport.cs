// Stand-in for XNA Game Studio 3.1: graphics (Viewport, with XNA's Project / Unproject).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        /// <summary>
        /// Object space to screen space: x, y in pixels from the viewport's corner, z in [MinDepth, MaxDepth].
        /// </summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix matrix = world * view * projection;
            Vector3 vector = Vector3.Transform(source, matrix);
            float w = source.X * matrix.M14 + source.Y * matrix.M24 + source.Z * matrix.M34 + matrix.M44;
            if (!WithinEpsilon(w, 1f))
                vector /= w;
            vector.X = (vector.X + 1f) * 0.5f * Width + X;
            vector.Y = (-vector.Y + 1f) * 0.5f * Height + Y;
            vector.Z = vector.Z * (MaxDepth - MinDepth) + MinDepth;
            return vector;
        }

        /// <summary>
        /// Screen space back to object space; the inverse of Project.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix matrix = Matrix.Invert(world * view * projection);
            source.X = (source.X - X) / Width * 2f - 1f;
            source.Y = -((source.Y - Y) / Height * 2f - 1f);
            source.Z = (source.Z - MinDepth) / (MaxDepth - MinDepth);
            Vector3 vector = Vector3.Transform(source, matrix);
            float w = source.X * matrix.M14 + source.Y * matrix.M24 + source.Z * matrix.M34 + matrix.M44;
            if (!WithinEpsilon(w, 1f))
                vector /= w;
            return vector;
        }

        static bool WithinEpsilon(float a, float b)
        {
            float d = a - b;
            return -float.Epsilon <= d && d <= float.Epsilon;
        }
    }
}
