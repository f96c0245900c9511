/*
 * Holds the outcome of an intersection test: whether it hit, the hit point and the distance. The
 * constructors fill omitted values with zero, and Empty is a miss at the origin with zero
 * distance.
 */
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics
{
    public struct IntersectionInfo
    {
        public static readonly IntersectionInfo Empty = new IntersectionInfo(false, Vector3.Zero) ;

        public bool Intersects;
        public Vector3 IntersectionPoint;
        public float Distance;

        public IntersectionInfo(bool result)
        {
            Intersects = result;
            IntersectionPoint = Vector3.Zero;
            Distance = 0.0f;
        }

        public IntersectionInfo(bool result, Vector3 ip)
        {
            Intersects = result;
            IntersectionPoint = ip;
            Distance = 0.0f;
        }

        public IntersectionInfo(bool result, Vector3 ip, float d)
        {
            Intersects = result;
            IntersectionPoint = ip;
            Distance = d;
        }
    }
}
