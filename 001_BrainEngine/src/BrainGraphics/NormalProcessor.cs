using System;
using Microsoft.Xna.Framework.Graphics;
using static BrainEngine.BrainGraphics.VertexFormat;
using Microsoft.Xna.Framework;
namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Creates normals for mesh loaders that don't support it, averaging the face normals around each vertex.
    /// </summary>
    public static class NormalProcessor
    {
        /// <summary>
        /// The winding order of the three points sets the normal's direction. Points that lie on
        /// one line give a zero cross product, which is returned as it is, since normalising it
        /// gives NaN.
        /// </summary>
        public static Vector3 GenerateFromPoints(Vector3 first_point, Vector3 second_point, Vector3 third_point)
        {
            Vector3 side_a = second_point - first_point;
            Vector3 side_b = third_point - first_point;
            Vector3 first_normal = Vector3.Cross(side_a, side_b);
            if (first_normal != Vector3.Zero)
                first_normal.Normalize();
            return first_normal;

        }
        /// <summary>
        /// Every three indices form one face. Leftover indices that do not make a full triangle are
        /// ignored; for example, 10 indices give 3 faces.
        /// </summary>
        public static void Calculate(ref Geometry3D[] point_array, int[] index_array)
        {
            int face_count = index_array.Length / 3;
            int current = 0;
            int[] num_normals_added = new int[point_array.Length];
            //zero everything out
            for (int i = 0; i < point_array.Length; i++)
            {
                // Normals are cleared first so the existing values do not leak into the sums
                // below.
                point_array[i].Normal = Vector3.Zero;
            }
            for (int i = 0; i < face_count; i++)
            {
                try
                {
                    //grab the veritces of each face
                    Vector3 vertex_1 = point_array[index_array[current + 0]].Position;
                    Vector3 vertex_2 = point_array[index_array[current + 1]].Position;
                    Vector3 vertex_3 = point_array[index_array[current + 2]].Position;
                    // calculate the normal
                    Vector3 normal = GenerateFromPoints(vertex_1, vertex_2, vertex_3);
                    // add it to the other normals
                    point_array[index_array[current + 0]].Normal += normal;
                    point_array[index_array[current + 1]].Normal += normal;
                    point_array[index_array[current + 2]].Normal += normal;

                    num_normals_added[index_array[current + 0]]++;
                    num_normals_added[index_array[current + 1]]++;
                    num_normals_added[index_array[current + 2]]++;

                    // proceed to next face
                    current += 3;
                }
                catch (Exception ex)
                {
                    // Any failure, such as an index out of range, stops the whole pass and loses
                    // the original exception.
                    throw new Exception("Failed to claculate normals, wtf");
                }
            }
            for (int i = 0; i < point_array.Length; i++)
            {
                // A vertex used by no face, or only by faces with no area, keeps a zero normal,
                // since dividing and normalising a zero sum gives NaN. The sums are normalised
                // afterward, so the averaging step does not change the final direction.
                if (point_array[i].Normal == Vector3.Zero)
                    continue;
                point_array[i].Normal /= num_normals_added[i];
                point_array[i].Normal.Normalize();
            }
        }
    }
}
