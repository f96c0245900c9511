/*
 * Packs colors into ARGB integers, holds unit constants for distance and byte sizes, and defines a
 * four-byte color that unpacks the same ARGB layout from a uint.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine
{
    public class Utilities
    {
        public void CaptureScreenshot(string save_to_file)
        {
        }

        public static int ColorValue(byte r, byte g, byte b)
        {
            return ColorValue(255, r, g, b);
        }

        /// <summary>
        /// Alpha takes the top byte, followed by red, green and blue. (255, 0, 128, 255) packs to
        /// 0xFF0080FF, which is negative as an int because the top bit is set.
        /// </summary>
        public static int ColorValue(byte a, byte r, byte g, byte b)
        {
            return ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
        }

        #region Data Constants

        public static float KiloMeter = 1000.0f;
        public static float Meter = 1f;
        public static float Centimeter = 0.01f;

        public static float Byte = 1f;
        public static float KiloByte = 1024f; //1024
        public static float MegaByte = 1024f * 1024f; //1048576
        public static float Gigabyte = 1024f * 1024f * 1024f; //1073741824
        public static float Terabyte = 1024f * 1024f * 1024f * 1024f; //1099511627776

        #endregion Data Constants
    }

    public struct CustomColor
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        /// <summary>
        /// Reads the same layout that ColorValue writes, from blue in the low byte up to alpha in
        /// the high byte, so 0xFF0080FF gives A 255, R 0, G 128, B 255.
        /// </summary>
        public CustomColor(uint value)
        {
            this.B = (byte)((value) & 0xFF);
            this.G = (byte)((value >> 8) & 0xFF);
            this.R = (byte)((value >> 16) & 0xFF);
            this.A = (byte)((value >> 24) & 0xFF);
        }

        /// <summary>
        /// Alpha defaults to fully opaque, 0xFF.
        /// </summary>
        public CustomColor(byte r, byte g, byte b)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = 0xFF;
        }

        public CustomColor(byte a, byte r, byte g, byte b)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        public CustomColor(CustomColor c)
        {
            this.R = c.R;
            this.G = c.G;
            this.B = c.B;
            this.A = c.A;
        }
    }
}
