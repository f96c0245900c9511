/*
 * Static utilities for splitting path strings, reading and writing basis vectors in matrices,
 * building rotations, formatting times and byte sizes, interpolating, and searching for files
 * recursively. The path helpers scan from the end of the string for the last dot or separator.
 * When none is found they return null, not the input. The matrix helpers read and write columns
 * for right, up and forward but a row for position, and each getter reads back what the matching
 * setter writes.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace BrainEngine
{
    public static class Helper
    {
        /// <summary>
        /// Converts an array of bytes to a string.
        /// </summary>
        /// <param name="arrInput">Byte array to convert to string.</param>
        private static String ByteArrayToString(byte[] arrInput)
        {
            int i;
            System.Text.StringBuilder sOutput = new System.Text.StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        public static string ExtraFileName(string image_file_name)
        {
            string file = ExtraFileFromPath(image_file_name);
            if (file == null) file = image_file_name;

            int i = -1;
            for (int n = file.Length - 1; n > -1; n--)
                if (file[n] == '.')
                {
                    i = n;
                    break;
                }

            if (i > -1)
                return file.Remove(0, i);

            return null;
        }

        public static string ExtraFileExtension(string image_file_name)
        {
            int i = -1;
            for (int n = image_file_name.Length - 1; n > -1; n--)
                if (image_file_name[n] == '.')
                {
                    i = n;
                    break;
                }

            // The result keeps the dot and is lower-cased, so "Stone.DDS" gives ".dds". A name
            // with no dot gives null.
            if (i != -1) return image_file_name.Substring(i).ToLower();

            return null;
        }

        /// <summary>
        /// Either slash counts as a separator, whichever comes last: "maps/town\\wall.png" gives
        /// "wall.png". A trailing separator gives an empty string, and a bare name with no
        /// separator gives null.
        /// </summary>
        public static string ExtraFileFromPath(string image_file_name)
        {
            string file_name;

            int i = -1;
            for (int n = image_file_name.Length - 1; n > -1; n--)
            {
                if (image_file_name[n] == '\\')
                {
                    i = n + 1;
                    break;
                }
                else if (image_file_name[n] == '/')
                {
                    i = n + 1;
                    break;
                }
            }

            if (i > -1)
            {
                file_name = image_file_name.Substring(i);
                return file_name;
            }

            return null;
        }

        /// <summary>
        /// Returns everything before the last separator and appends a backslash whichever separator
        /// was found, so "maps/town/wall.png" gives "maps/town\\". With no separator it returns
        /// null.
        /// </summary>
        public static string ExtraPathWithoutFile(string image_file_name)
        {
            string file_name;

            int i = -1;
            for (int n = image_file_name.Length - 1; n > -1; n--)
            {
                if (image_file_name[n] == '\\')
                {
                    i = n;
                    break;
                }
                else if (image_file_name[n] == '/')
                {
                    i = n;
                    break;
                }
            }

            if (i > -1)
            {
                file_name = image_file_name.Substring(0, i);
                return file_name + "\\";
            }

            return null;
        }

        public static Vector3 GetRightVector(Matrix matrix)
        {
            // Reads the first column of the 3×3 part; the up and forward getters read the second
            // and third columns the same way.
            return new Vector3(matrix.M11, matrix.M21, matrix.M31);
        }

        public static Vector3 GetForwardVector(Matrix matrix)
        {
            return new Vector3(matrix.M13, matrix.M23, matrix.M33);
        }

        public static Vector3 GetUpVector(Matrix matrix)
        {
            return new Vector3(matrix.M12, matrix.M22, matrix.M32);
        }

        public static Vector3 GetPositionVector(Matrix matrix)
        {
            // Position comes from the fourth row, where XNA stores translation.
            return new Vector3(matrix.M41, matrix.M42, matrix.M43);
        }

        public static void SetRightVector(ref Matrix matrix, Vector3 vector)
        {
            matrix.M11 = vector.X;
            matrix.M21 = vector.Y;
            matrix.M31 = vector.Z;
        }

        public static void SetForwardVector(ref Matrix matrix, Vector3 vector)
        {
            matrix.M13 = vector.X;
            matrix.M23 = vector.Y;
            matrix.M33 = vector.Z;
        }

        public static void SetUpVector(ref Matrix matrix, Vector3 vector)
        {
            matrix.M12 = vector.X;
            matrix.M22 = vector.Y;
            matrix.M32 = vector.Z;
        }

        /// <summary>
        /// Yaw turns about Z, pitch about Y and roll about X. XNA transforms row vectors, so a
        /// vector multiplied by this product is yawed first, then pitched, then rolled.
        /// </summary>
        public static Matrix CreateYawPitchRoll(float yaw, float pitch, float roll)
        {
            Matrix yawMatrix = Matrix.CreateRotationZ(yaw);
            Matrix pitchMatrix = Matrix.CreateRotationY(pitch);
            Matrix rollMatrix = Matrix.CreateRotationX(roll);
            Matrix result = Matrix.Multiply(Matrix.Multiply(yawMatrix, pitchMatrix), rollMatrix);

            return result;
        }

        public static string GetTime()
        {
            string Time = "";
            int Hour, Minute, Second;

            Hour = DateTime.Now.Hour;
            Minute = DateTime.Now.Minute;
            Second = DateTime.Now.Second;

            // Each field is zero-padded to two digits, which gives 24-hour "HH:mm:ss" such as
            // "07:05:09".
            Time = Hour < 10 ? "0" + Hour.ToString() : Hour.ToString();
            Time += ":" + (Minute < 10 ? "0" + Minute.ToString() : Minute.ToString());
            Time += ":" + (Second < 10 ? "0" + Second.ToString() : Second.ToString());

            return Time;
        }

        /// <summary>
        /// Converts a byte value into a string where the size is displayed in Bytes, KB, MB, GB, TB, PB or EB format.
        /// <para>The number of decimal places to round the result to can be explicitly specified.</para>
        /// </summary>
        public static string ConvertFormatSize(UInt64 SizeInBytes, uint Decimals)
        {
            double ReturnValue = 0;

            string Suffix = string.Empty;

            // Each branch divides by the lower bound of its unit, so from KB to PB the number
            // shown lies between 1 and 1024. Every size of 2^60 and above falls through to EB.
            if (SizeInBytes < 1024)
            {
                return SizeInBytes.ToString() + " Bytes";
            }
            else if (SizeInBytes >= 1024 && SizeInBytes < 1048576)
            {
                //   KB
                ReturnValue = (double)SizeInBytes / 1024;
                Suffix = "KB";
            }
            else if (SizeInBytes >= 1048576 && SizeInBytes < 1073741824)
            {
                //   MB
                ReturnValue = (double)SizeInBytes / 1048576;
                Suffix = "MB";
            }
            else if (SizeInBytes >= 1073741824 && SizeInBytes < 1099511627776)
            {
                //   GB
                ReturnValue = (double)SizeInBytes / 1073741824;
                Suffix = "GB";
            }
            else if (SizeInBytes >= 1099511627776 && SizeInBytes < 1125899906842624)
            {
                //   TB
                ReturnValue = (double)SizeInBytes / 1099511627776;
                Suffix = "TB";
            }
            else if (SizeInBytes >= 1125899906842624 && SizeInBytes < 1152921504606846976)
            {
                //   PB
                ReturnValue = (double)SizeInBytes / 1125899906842624;
                Suffix = "PB";
            }
            else
            {
                //   EB
                ReturnValue = (double)SizeInBytes / 1152921504606846976;
                Suffix = "EB";
            }

            // Sizes under 1024 have already returned with no decimals. Here 1536 with Decimals 1
            // gives "1.5 KB". The number is formatted with the current culture, so the decimal
            // mark can differ.
            return string.Format("{0:F" + Decimals.ToString() + "} ", ReturnValue) + Suffix;
        }

        /// <summary>
        /// Caps from above only; values below clamp_value are left unchanged.
        /// </summary>
        public static void Clamp(ref float variable, float clamp_value)
        {
            if (variable > clamp_value)
                variable = clamp_value;
        }

        /// <summary>
        /// Weight 0 gives x and weight 1 gives y. The weight is not limited, so values outside 0–1
        /// extrapolate: Lerp(2, 4, 1.5) is 5.
        /// </summary>
        public static float Lerp(float x, float y, float weight)
        {
            return x + weight * (y - x);
        }

        public static byte Lerp(byte x, byte y, float weight)
        {
            // The cast truncates toward zero: Lerp(10, 20, 0.55f) computes 15.5 and returns 15.
            return (byte)(x + weight * (y - x));
        }

        public static Vector3 Lerp(Vector3 first, Vector3 second, float weight)
        {
            Vector3 result = new Vector3(Lerp(first.X, second.X, weight), Lerp(first.Y, second.Y, weight), Lerp(first.Z, second.Z, weight));

            return result;
        }

        /// <summary>
        /// Rotation is in degrees in the XZ plane, and Y is kept from center. Rotation 0 gives
        /// center + (radius, 0, 0), and 90 gives about center + (0, 0, radius).
        /// </summary>
        public static Vector3 GetCircleRotation(Vector3 center, float radius, float rotation)
        {
            float x = (float)Math.Cos(MathHelper.ToRadians(rotation));
            float z = (float)Math.Sin(MathHelper.ToRadians(rotation));

            float final_x = (x * radius) + center.X;
            float final_z = (z * radius) + center.Z;

            return new Vector3(final_x, center.Y, final_z);
        }

        public static float ToRadian(float angle_degrees)
        {
            return MathHelper.ToRadians(angle_degrees);
        }

        public static float ToDegrees(float angle_radians)
        {
            return MathHelper.ToDegrees(angle_radians);
        }

        public const float Epsilon = 0.001f;

        /// <summary>
        /// Searches depth-first and looks in every subdirectory before the current directory's own
        /// files, so a deeper match wins over one at this level. Names must match exactly,
        /// including case. Paths are built with backslashes and converted to the platform separator
        /// only when each directory is opened. A missing root makes DirectoryInfo throw.
        /// </summary>
        public static string FindFile(string root, string file)
        {
            DirectoryInfo info = new DirectoryInfo(root.Replace('\\', Path.DirectorySeparatorChar));

            FileInfo[] files = info.GetFiles("*.*");
            DirectoryInfo[] dirs = info.GetDirectories("*.*");

            foreach (DirectoryInfo dir in dirs)
            {
                string result = FindFile(root + "\\" + dir.Name, file);

                if (result != null)
                    return result;
            }

            foreach (FileInfo f in files)
                if (f.Name == file)
                    return f.FullName;

            return null;
        }
    }
}
