/*
 * Static geometry queries on XNA vectors: some rely on the framework's BoundingBox, BoundingSphere
 * and Ray types, while others work out the math directly. Epsilon is a shared public tolerance
 * read by the ray-triangle determinant test and by the point-in-triangle edge test. The
 * ray-triangle overload that takes three vertices does the work; the two array overloads only
 * unpack three vertices and forward to it.
 */
using System;
using Microsoft.Xna.Framework;


namespace BrainEngine.Physics
{
    public static class Intersections
    {
        /// <summary>
        /// Public, static and writable: any change affects RayTriangleIntersect and PointInsidePoly
        /// at once.
        /// </summary>
        public static float Epsilon=0.000001f;

        /// <summary>
        /// Tests the segment sa to sb against a capped cylinder whose axis runs from p to q with
        /// radius r. On true, t is the fraction along the segment where it first enters, where 0 is
        /// sa and 1 is sb.
        /// </summary>
        public static bool IntersectSegmentCylinder(Vector3 sa, Vector3 sb, Vector3 p, Vector3 q, float r, ref float t)
        {
            Vector3 d = q - p, m = sa - p, n = sb - sa;
            float md = Vector3.Dot(m, d);
            float nd = Vector3.Dot(n, d);
            float dd = Vector3.Dot(d, d);
            // Both endpoints project before p, or both beyond q, along the axis, so the whole
            // segment lies outside one end cap plane.
            if (md < 0.0f && md + nd < 0.0f)
                return false;
            if (md > dd && md + nd > dd)
                return false;
            float nn = Vector3.Dot(n, n);
            float mn = Vector3.Dot(m, n);
            float a = dd * nn - nd * nd;
            float k = Vector3.Dot(m, m) - r * r;
            float c = dd * k - md * md;
            // a is dd*nn-nd*nd, which is near zero when the segment is parallel to the axis.
            // Example: p at the origin, q=(0,0,10), sa=(0,0,-2), sb=(0,0,3) give a=0 and c=-100r²,
            // and since md<0, t=-mn/nn=10/25=0.4, the point (0,0,0) on p's cap.
            if (a < 0.0001f)
            {
                // For a parallel segment, c>0 means sa lies farther than r from the axis line, so
                // the segment never enters.
                if (c > 0.0f)
                    return false;

                if (md < 0.0f)
                    t = -mn / nn;
                else if (md > dd)
                    t = (nd - mn) / nn;
                else t = 0.0f;
                return true;
            }
            // Solves a*t²+2b*t+c=0 for where the segment meets the infinite cylinder. The smaller
            // root is the entry point.
            float b = dd * mn - nd * md;
            float discr = b * b - a * c;
            if (discr < 0.0f)
                return false;
            t = (-b - (float)Math.Sqrt(discr)) / a;
            if (t < 0.0f || t > 1.0f)
                return false;

            // The entry point lies past p's cap plane, so the p cap disk is tested instead. t
            // moves to the cap plane crossing, and k+t(2mn+t·nn) is the squared distance to p
            // minus r².
            if (md + t * nd < 0.0f)
            {
                // A segment that does not move toward the p cap along the axis cannot cross it
                // from this side.
                if (nd <= 0.0f)
                    return false;
                t = -md / nd;
                return k + t * (2.0f * mn + t * nn) <= 0.0f;
            }
            else if (md + t * nd > dd)
            {
                if (nd >= 0.0f)
                    return false;
                // Same test for the q cap. The expression expands to the squared distance from the
                // crossing point to q, minus r².
                t = (dd - md) / nd;
                return k + dd - 2f * md + t * (2.0f * (mn - nd) + t * nn) <= 0.0f;
            }
            return true; // intersection occurs within truncated cylinder
        }
        public static ContainmentType BoxIntersectsTriangles(Vector3 box_min, Vector3 box_max, Vector3[] triangle)
        {
            BoundingBox box = new BoundingBox(box_min, box_max);
            ContainmentType a = box.Contains(triangle[0]);
            ContainmentType b = box.Contains(triangle[1]);
            ContainmentType c = box.Contains(triangle[2]);

            if (a == ContainmentType.Contains && b == ContainmentType.Contains && c == ContainmentType.Contains)
            {
                return ContainmentType.Contains; //triangle is inside box
            }
            else if (a == ContainmentType.Disjoint && b == ContainmentType.Disjoint && c == ContainmentType.Disjoint)
            {
                return ContainmentType.Disjoint; //triangle outside box
            }
            else return ContainmentType.Intersects;

        }
        public static ContainmentType BoxIntersectsPoint(Vector3 box_min, Vector3 box_max, Vector3 point)
        {
            BoundingBox box = new BoundingBox(box_min, box_max);
            ContainmentType a = box.Contains(point);
            return a;
        }
        public static ContainmentType SphereIntersectsPoint(Vector3 sphere_pos, float sphere_radius, Vector3 point)
        {
            BoundingSphere sp = new BoundingSphere(sphere_pos, sphere_radius);
            ContainmentType a = sp.Contains(point);
            return a;
        }
        /// <summary>
        /// Reports how the first sphere relates to the second: whether it contains it, overlaps it,
        /// or is disjoint from it.
        /// </summary>
        public static ContainmentType SphereIntersectsSphere(Vector3 sphere_pos, float sphere_radius, Vector3 sphere2_pos, float sphere2_radius)
        {
            BoundingSphere sp = new BoundingSphere(sphere_pos, sphere_radius);
            BoundingSphere sp2 = new BoundingSphere(sphere2_pos, sphere2_radius);
            ContainmentType a = sp.Contains(sp2);
            return a;
        }
        public static bool RayIntersectsSphere(Vector3 sphere_pos, float sphere_radius,
                                                 Vector3 ray_position, Vector3 ray_direction)
        {
            BoundingSphere sphere = new BoundingSphere(sphere_pos, sphere_radius);
            Microsoft.Xna.Framework.Ray rayS = new Microsoft.Xna.Framework.Ray(ray_position, ray_direction);
            // Ray.Intersects returns a nullable distance, and a non-null value means a hit.
            if (rayS.Intersects(sphere) != null)
            {
                return true;
            }
            return false;
        }
        public static bool RayIntersectsBox(Vector3 box_min, Vector3 box_max, 
                                                float sphere_radius,
                                                Vector3 ray_position, Vector3 ray_direction)
        {
            BoundingBox box = new BoundingBox(box_min, box_max);
            Microsoft.Xna.Framework.Ray rayS = new Microsoft.Xna.Framework.Ray(ray_position, ray_direction);
            if (rayS.Intersects(box) != null)
            {
                return true;
            }
            return false;
        }
        public static bool RayTriangleInterset(Vector3 origin, Vector3 direction, Vector3[] triangle, out float t, out float u, out float v, bool testCull)
        {
            return RayTriangleIntersect(origin, direction, triangle[0], triangle[1], triangle[2], out t, out u, out v, testCull);
        }
        /// <summary>
        /// Packs the results as X=u, Y=v, Z=t.
        /// </summary>
        public static bool RayTriangleIntersect(Vector3 origin, Vector3 direction, Vector3[] triangle, out Vector3 uvt, bool testCull)
        {
            uvt = Vector3.Zero;
            return RayTriangleIntersect(origin, direction, triangle[0], triangle[1], triangle[2], out uvt.Z, out uvt.X, out uvt.Y, testCull);
        }
        /// <summary>
        /// On true, the hit point is vert0+u*edge1+v*edge2, and t is the distance along direction
        /// in units of its length. Example: the triangle (0,0,0), (1,0,0), (0,1,0), with origin
        /// (0.25,0.25,1) and direction (0,0,-1), gives det=1, u=0.25, v=0.25 and t=1. On false, the
        /// outputs may hold partly computed values.
        /// </summary>
        public static bool RayTriangleIntersect(Vector3 origin, Vector3 direction,
                Vector3 vert0, Vector3 vert1, Vector3 vert2,
                out float t, out float u, out float v, bool testCull)
        {
            t = u = v = 0.0f;

            // find vectors for two edges sharing vert0
            Vector3 edge1 = vert1 - vert0;
            Vector3 edge2 = vert2 - vert0;
            Vector3 tvec, pvec, qvec;
            float det, inv_det;

            // begin calculating determinant - also used to calculate U parameter
            pvec = Vector3.Cross(direction, edge2);

            // if determinant is near zero, ray lies in plane of triangle
            det = Vector3.Dot(edge1, pvec);

            // det is positive only when the ray meets the front face by winding, so back faces and
            // near-parallel rays are dropped. u and v are compared against det before dividing, so
            // the division happens only on a hit.
            if (testCull)  // the back-face culling branch
            {
                if (det < Epsilon)
                    return false;

                // calculate distance from vert0 to ray origin
                tvec = origin - vert0;

                // calculate U parameter and test bound
                u = Vector3.Dot(tvec, pvec);
                if (u < 0.0 || u > det)
                    return false;

                // prepare to test V parameter
                qvec = Vector3.Cross(tvec, edge1);

                // calculate V parameter and test bound
                v = Vector3.Dot(direction, qvec);
                if (v < 0.0 || u + v > det)
                    return false;

                // calculate t, scale parameters, ray intersects triangle
                t = Vector3.Dot(edge2, qvec);


                inv_det = 1.0f / det;
                t = t * inv_det;
                u = u * inv_det;
                v = v * inv_det;
            }
            else                        // the non-culling branch
            {
                // if determinant is near zero, ray lies in plane of triangle
                if (det > -Epsilon && det < Epsilon)
                    return false;

                inv_det = 1.0f / det;

                // calculate distance from vert0 to ray origin
                tvec = origin - vert0;

                // calculate U parameter and test bound
                u = Vector3.Dot(tvec, pvec) * inv_det;

                if (u < 0.0 || u > 1.0f)
                    return false;

                // prepare to test V parameter
                qvec = Vector3.Cross(tvec,edge1);

                // calculate V parameter and test bound
                v = Vector3.Dot(direction, qvec) * inv_det;
                if (v < 0.0 || u + v > 1.0f)
                    return false;

                // calculate t, ray intersects triangle
                t = Vector3.Dot(edge2, qvec) * inv_det;
            }
            return true;
        }
        /// <summary>
        /// Crosses the segments a to b and c to d in the XY plane only, so Z is ignored and
        /// result.Z is left untouched. Example: a=(0,0), b=(2,0), c=(1,-1), d=(1,1) give den=4 and
        /// u_a=u_b=0.5, so result=(1,0).
        /// </summary>
        public static bool IntersectionOfTwoLines(Vector3 a, Vector3 b, Vector3 c, Vector3 d, ref Vector3 result)
        {
            double u_a, u_b;

            double den = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
            // A zero denominator means the segments are parallel or collinear, and no single
            // crossing is reported.
            if (den == 0f) return false;

            double numx = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
            u_a = numx / den;

            double numy = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);
            u_b = numy / den;

            // u_a and u_b are the fractions along each segment; both must lie in 0 to 1 for the
            // segments themselves, and not just their lines, to cross.
            if (u_a < 0f || u_a > 1.0f || u_b < 0f || u_b > 1.0f)
            {
                return false; //"line segments do not intersect 
            }
            result.X = (float)(a.X + u_a * (b.X - a.X));
            result.Y = (float)(a.Y + u_a * (b.Y - a.Y));
            return true;

        }
        /// <summary>
        /// Projects the point onto the unit direction of the segment and clamps the result to its
        /// ends. Example: A=(0,0,0), B=(4,0,0) and P=(1,3,0) give (1,0,0), while P=(6,1,0) projects
        /// to 6, which is more than 4, so B is returned.
        /// </summary>
        public static Vector3 ClosestPointOnLineSegment(ref Vector3 lineA, ref Vector3 lineB,
                                                        ref Vector3 point)
        {
            Vector3 AP = lineB - lineA;
           
            AP.Normalize();
            float subLen = Vector3.Dot(AP, point - lineA);
            if (subLen < 0f)
            {
                return lineA;
            }
            float len = ((lineB - lineA).Length());
            if (subLen > len) return lineB;
            return lineA + AP * subLen;
        }
        /// <summary>
        /// Only for triangles. Each edge gives a plane at right angles to the triangle, and p is
        /// inside when every distance beyond Epsilon has the same sign, so winding does not matter.
        /// Points on an edge count as inside, and a point off the triangle's plane is judged by its
        /// projection.
        /// </summary>
        public static bool PointInsidePoly(ref Vector3 vA, ref Vector3 vB, ref Vector3 vC, ref Vector3 p)
        {
            int g_win = 0;
            int g_lose = 0;

            Vector3[] poly = new Vector3[3] { vA, vB, vC };
            Plane trianglePlane = new Plane(vA, vB, vC);

            // Starting at 2 makes the first edge run from vC to vA.
            int previous = 2;

            for (uint i = 0; i < 3; ++i)
            {
                Vector3 edgeV1 = poly[previous];
                Vector3 edgeV2 = poly[i];

                Vector3 direction = Vector3.Cross(edgeV2 - edgeV1, trianglePlane.Normal);
                float d = Vector3.Dot(p, direction) - Vector3.Dot(edgeV1, direction);
                if (d > BrainEngine.Physics.Intersections.Epsilon) g_win++;
                else if (d < -BrainEngine.Physics.Intersections.Epsilon) g_lose++;
                if ((g_win != 0) && (g_lose != 0)) return false;

                previous = (int)i;
            }

            if ((g_win != 0) && (g_lose != 0))
            {
                return false;

            }
            return true;
        }

    }
}
