/*
 * Represents a ray kept as an origin, an end point and a normalized direction. It is built either
 * from two points or from a mouse position unprojected through a viewport. It can test against an
 * axis-aligned box, a plane, a single triangle or a triangle mesh, reporting each result as an
 * IntersectionInfo. The triangle and mesh tests share RayTriangle. The mesh test collects hit
 * distances in a static list that is cleared at the start of every call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Physics
{
    /// <summary>
    /// This class defines a Ray, as defined by an Origin and a Direction.
    /// </summary>
    public class Ray
    {
        /// <summary>
        /// Threshold on the determinant in RayTriangle: a value within ±EPSILON counts as parallel.
        /// </summary>
        private const float EPSILON = 0.000001f;

        public Vector3 Origin
        {
            // gets the zero vector if not defined
            get { return this.m_Origin; }
        }
        private Vector3 m_Origin;


        public Vector3 End
        {
            // gets the zero vector if not defined
            get { return this.m_End; }
        }
        private Vector3 m_End;


        public Vector3 Direction
        {
            get { return this.m_Direction; }
        }
        private Vector3 m_Direction;

        public void CreateFrom(Vector3 origin, Vector3 end)
        {
            this.m_Origin = origin;
            this.m_End = end;

            m_Direction = end - origin;
            m_Direction.Normalize();
        }

        public void CreateFrom(int mouse_position_x, int mouse_position_y, Viewport viewport, Matrix view_matrix, Matrix proj_matrix)
        {
            // Clamps the position into [0, width] x [0, height] so the ray always starts inside
            // the viewport.
            if (mouse_position_x < 0)
                mouse_position_x = 0;
            if (mouse_position_y < 0)
                mouse_position_y = 0;

            int vport_width = viewport.Width;
            int vport_height = viewport.Height;

            if (mouse_position_x > vport_width)
                mouse_position_x = vport_width;

            if (mouse_position_y > vport_height)
                mouse_position_y = vport_height;

            Vector3 ss_origin = new Vector3((float)mouse_position_x, (float)mouse_position_y, 0.0f);

            Vector3 ss_end = new Vector3((float)mouse_position_x, (float)mouse_position_y, 1.0f);

            // Unprojecting at depth 0 gives a point on the near plane and at depth 1 a point on
            // the far plane, using an identity world matrix.
            this.m_Origin = viewport.Unproject(ss_origin, proj_matrix, view_matrix, Matrix.Identity);
            this.m_End = viewport.Unproject(ss_end, proj_matrix, view_matrix, Matrix.Identity);

            this.m_Direction = m_End - m_Origin;
            this.m_Direction.Normalize();
        }

        /// <summary>
        /// Uses the slab method. For each axis it finds the ray parameters where the ray enters and
        /// leaves that pair of planes, swapping them by the sign of the direction so the entry
        /// value is the smaller one. The running interval is narrowed axis by axis, and if it
        /// becomes empty the ray misses. A zero direction component divides to ±infinity in float
        /// math, so that axis does not narrow the interval when the origin lies between its planes.
        /// </summary>
        public IntersectionInfo IntersectsWithAABB(AxisAlignedBoundingBox aabb)
        {
            float tmin, tmax, tymin, tymax, tzmin, tzmax;

            Vector3 min = aabb.Minimum;
            Vector3 max = aabb.Maximum;

            // x near
            if (Direction.X >= 0.0f)
            {
                tmin = (min.X - Origin.X) / Direction.X;
                tmax = (max.X - Origin.X) / Direction.X;
            }
            else
            {
                tmin = (max.X - Origin.X) / Direction.X;
                tmax = (min.X - Origin.X) / Direction.X;
            }

            // y near
            if (Direction.Y >= 0.0f)
            {
                tymin = (min.Y - Origin.Y) / Direction.Y;
                tymax = (max.Y - Origin.Y) / Direction.Y;
            }
            else
            {
                tymin = (max.Y - Origin.Y) / Direction.Y;
                tymax = (min.Y - Origin.Y) / Direction.Y;
            }

            // test
            if ((tmin > tymax) || (tymin > tmax))
                return new IntersectionInfo(false);

            // max near
            if (tymin > tmin )
                tmin = tymin;
            
            // min far
            if (tymax < tmax)
                tmax = tymax;

            // z near
            if (Direction.Z >= 0.0f)
            {
                tzmin = (min.Z - Origin.Z) / Direction.Z;
                tzmax = (max.Z - Origin.Z) / Direction.Z;
            }
            else
            {
                tzmin = (max.Z - Origin.Z) / Direction.Z;
                tzmax = (min.Z - Origin.Z) / Direction.Z;
            }

            if ((tmin > tzmax) || (tzmin > tmax))
                return new IntersectionInfo(false);

            // max near
            if (tzmin > tmin)
                tmin = tzmin;

            // min far
            if (tzmax < tmax)
                tmax = tzmax;

            // The box must be left ahead of the origin: one wholly behind it is no hit.
            float t0 = 0.0f;
            // The final check asks the interval to overlap (0, t1). For example, tmin = -2 and
            // tmax = 3 means the origin is inside the box and counts as a hit. Only a flag is
            // returned, with no position.
            float t1 = 100000000000000.0f;

            return new IntersectionInfo(tmin < t1 && tmax > t0);
        }


        /// <summary>
        /// Depends only on the plane's normal; D plays no part.
        /// </summary>
        public static float PlaneDotNormal(ref Plane p, ref Vector3 vec)
        {
            return Vector3.Dot(p.Normal, vec);
        }
        /// <summary>
        /// A ray parallel to the plane gives no hit; any other meets it, behind its origin too.
        /// </summary>
        public IntersectionInfo IntersectsWithPlane(Plane plane)
        {
            float distance = 0.0f;
            // Solves n·(origin + t·dir) + D = 0 for t. For example, the plane y = 0 (normal up, D
            // = 0) with origin (0,5,0) and dir (0,-1,0) gives denom -1, numer 5 and distance 5,
            // hitting at (0,0,0). With denom 0 the position is just the origin, flagged as a miss.
            float denom = Vector3.Dot(plane.Normal, this.m_Direction);

            if (denom != 0.0f)
            {
                float numer = Vector3.Dot(plane.Normal, this.m_Origin);
                distance = -((numer + plane.D) / denom);
            }

            Vector3 pos = this.m_Origin + distance * this.m_Direction;

            return new IntersectionInfo(denom != 0.0f, pos);
        }

        public IntersectionInfo IntersectsWithTriangle(Triangle triangle)
        {
            float u = 0;
            float v = 0;
            float t = 0;


            // No check is made on the sign of t here, so a triangle behind the origin is returned
            // with a negative distance.
            int res = RayTriangle(Origin, Direction, triangle.Points[0], triangle.Points[1], triangle.Points[2], ref u, ref v, ref t);

            if (res == 1)
                    return new IntersectionInfo(true,
                        this.m_Origin + this.Direction * t, t);

            return new IntersectionInfo(false);
        }

        /// <summary>
        /// Holds boxed float distances. Because it is static, every Ray instance and every call
        /// shares the same list.
        /// </summary>
        static System.Collections.ArrayList HelperIntersectionsBuffer = new System.Collections.ArrayList(100);

        public IntersectionInfo IntersectsWithTriangleMesh(TriangleMesh trimesh)
        {
            HelperIntersectionsBuffer.Clear();

            float t, u, v;

            for (int i = 0; i < trimesh.Triangles.Length; i++)
            {
                u = 0;
                v = 0;
                t = 0;
                
                int res = RayTriangle(this.Origin, this.Direction, trimesh.Triangles[i].Points[0], trimesh.Triangles[i].Points[1], trimesh.Triangles[i].Points[2],
                  ref u , ref v , ref t);
                
                // Triangles behind the origin are not seen.
                if (res == 1 && t >= 0.0f)
                    HelperIntersectionsBuffer.Add(t);
                
                
            }
            
                
            // A miss on every triangle, or hits only behind the origin, leaves the list empty.
            if (HelperIntersectionsBuffer.Count == 0)
                return new IntersectionInfo(false);
            
            
            // The closest hit is the smallest t.
            float newT = (float)HelperIntersectionsBuffer[0];
            
            for (int i = 0; i < HelperIntersectionsBuffer.Count; i++)
            {
                float tval = (float)HelperIntersectionsBuffer[i];
                
                if (tval < newT)
                    newT = tval;
            }


            Vector3 isecpos = this.Origin + this.Direction * newT;

            // Only the position is returned; unlike IntersectsWithTriangle, the distance is not
            // passed on.
            return new IntersectionInfo(true, isecpos);
        }

        /// <summary>
        /// Ray Triangle Intersection
        /// </summary> 
        private static int RayTriangle(Vector3 orig, Vector3 dir, Vector3 vert0, Vector3 vert1, Vector3 vert2, ref float u, ref float v, ref float t)
        {
            //Find vectors for two edges sharing vert0
            Vector3 edge1 = Vector3.Subtract(vert1, vert0);

            Vector3 edge2 = Vector3.Subtract(vert2, vert0);

            //Begin calculating determinant
            //also used to calculate U parameter
            Vector3 pvec = Vector3.Cross(dir, edge2);

            //If determinant is near zero, ray is parallel to the plane
            float det = Vector3.Dot(edge1, pvec);

            if (det > -EPSILON && det < EPSILON)
                return 0;

            float inv_det = 1 / det;

            //From vert0 to ray origin
            Vector3 tvec = Vector3.Subtract(orig, vert0);

            //Calculate parameter / test bound
            u = Vector3.Dot(tvec, pvec) * inv_det;

            // u in [0, 1], together with v ≥ 0 and u + v ≤ 1 below, keeps the point inside the
            // triangle's edges.
            if (u < 0.0f || u > 1.0f)
                return 0;

            //Prepare to test V parameter
            Vector3 qvec = Vector3.Cross(tvec, edge1);

            //Calculate V parameter and test bound
            v = Vector3.Dot(dir, qvec) * inv_det;

            if (v < 0.0f || u + v > 1.0f)
                return 0;

            //Ray intersects triangle, face found
            t = Vector3.Dot(edge2, qvec) * inv_det;

            return 1;
        }
    }
}
