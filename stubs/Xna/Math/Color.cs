// Stand-in for XNA Game Studio 3.1: math (Graphics.Color, packed as in 3.1: A << 24 | R << 16 | G << 8 | B).
using System;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Unlike XNA's Color, only the byte constructors and six named colors exist here; XNA also
    /// builds colors from float components or vectors and offers ToVector4.
    /// </summary>
    [Serializable]
    public struct Color : IPackedVector<uint>, IEquatable<Color>
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) { packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }

        public byte R { get { return (byte)(packedValue >> 16); } set { packedValue = (packedValue & 0xff00ffff) | ((uint)value << 16); } }
        public byte G { get { return (byte)(packedValue >> 8); } set { packedValue = (packedValue & 0xffff00ff) | ((uint)value << 8); } }
        public byte B { get { return (byte)packedValue; } set { packedValue = (packedValue & 0xffffff00) | value; } }
        public byte A { get { return (byte)(packedValue >> 24); } set { packedValue = (packedValue & 0x00ffffff) | ((uint)value << 24); } }
        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color DarkRed { get { return new Color(139, 0, 0, 255); } }
        public static Color DarkCyan { get { return new Color(0, 139, 139, 255); } }

        public bool Equals(Color other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            return string.Format(c, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }
}
