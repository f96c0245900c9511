// Stand-in for XNA Game Studio 3.1: math (MathHelper).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only Pi and four methods of XNA's MathHelper exist here.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;

        public static float ToRadians(float degrees) { return degrees * (Pi / 180f); }
        public static float ToDegrees(float radians) { return radians * (180f / Pi); }
        public static float Clamp(float value, float min, float max) { return value > max ? max : (value < min ? min : value); }
        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
    }
}
