/*
 * Tests a ray against a single triangle from one facing side only and returns the hit distance
 * along the ray.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine
{
    public static class BrainMaths
    {
        /// <summary>
        /// Edges are vert1 - vert0 and vert2 - vert0 in the parameter order given. Only a
        /// determinant below -epsilon passes, so triangles wound the other way and rays parallel to
        /// the plane both miss.
        /// </summary>
        public static bool RayTriangleIntersect(ref Ray r, ref Vector3 vert0, ref Vector3 vert2, ref Vector3 vert1, out float distance)
        {
            distance = 0;

            const float epsilon = 0.00001f;

            Vector3 vert0vert1;
            Vector3.Subtract(ref vert1, ref vert0, out vert0vert1);

            Vector3 vert0vert2;
            Vector3.Subtract(ref vert2, ref vert0, out vert0vert2);
            
            Vector3 pVec;
            Vector3.Cross(ref r.Direction, ref vert0vert2, out pVec);

            Vector3 quVec;
            float det;
            Vector3.Dot(ref vert0vert1, ref pVec, out det);

            if (det > -epsilon)
                return false;


            float inv_Det = 1.0f / det;

            Vector3 tVec;
            Vector3.Subtract(ref r.Position, ref vert0, out tVec);
            float u;
            Vector3.Dot(ref tVec, ref pVec, out u);
            u *= inv_Det;

            // The 0.001 tolerance on u and v lets hits just outside an edge count, which closes
            // gaps between neighbouring triangles.
            if (u < -0.001f || u > 1.001f)
                return false;

            Vector3.Cross(ref tVec, ref vert0vert1, out quVec);
            float v;
            Vector3.Dot(ref r.Direction, ref quVec, out v);
            v *= inv_Det;

            if (v < -0.001f || u + v > 1.001f)
                return false;

            // distance is the ray parameter, measured in units of r.Direction's length. Zero or
            // negative means the triangle is at or behind the origin, which counts as a miss.
            Vector3.Dot(ref vert0vert2, ref quVec, out distance);
            distance *= inv_Det;

            if (distance <= 0)
                return false;

            return true;
        }
    }
}
