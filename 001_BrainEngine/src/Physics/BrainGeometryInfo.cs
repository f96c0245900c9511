/*
 * Collision geometry for a physics body: an optional triangle mesh and an axis-aligned box, plus a
 * sphere and cylinder derived from that box. The constructors and Read rebuild the sphere and
 * cylinder whenever they set the box. The property setters do not, so assigning AABB directly
 * leaves them stale. Combine merges several boxes into one GeometryBody, and AABBContainsSphere
 * tests a translated box against a sphere.
 */
using System;
using Microsoft.Xna.Framework;
using BrainEngine.BrainEngine2;
using Microsoft.Xna.Framework.Content;
using GameEngine;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Physics
{
    public class BrainGeometryInfo
    {
        public string Name { get { return m_Name; } set { m_Name = value; } }
        public AxisAlignedBoundingBox AABB { get { return m_AABB; } set { m_AABB = value; } }
        public Sphere Sphere { get { return m_Sphere; } set { m_Sphere = value; } }
        public Cylinder Cylinder { get { return m_Cylinder; } set { m_Cylinder = value; } }
        public TriangleMesh TriangleMesh { get { return m_TriangleMesh; } set { m_TriangleMesh = value; } }
        string m_Name;
        AxisAlignedBoundingBox m_AABB;
        Sphere m_Sphere;
        Cylinder m_Cylinder;
        TriangleMesh m_TriangleMesh;

        public BrainGeometryInfo()
        {
        }

        /// <summary>
        /// Name is not carried over. The box is rebuilt from the clone's maximum and minimum, and
        /// the sphere and cylinder are derived again from it. A null clone throws.
        /// </summary>
        public BrainGeometryInfo(BrainGeometryInfo clone)
        {
            if (clone.TriangleMesh != null)
            {
                m_TriangleMesh = new TriangleMesh(clone.TriangleMesh.Triangles);
            }
            m_AABB = new AxisAlignedBoundingBox(clone.AABB.Maximum, clone.AABB.Minimum);
            m_Sphere = new Sphere(m_AABB);
            m_Cylinder = new Cylinder(m_AABB);
        }

        /// <summary>
        /// The maximum starts at float.MinValue and the minimum at float.MaxValue, so the first box
        /// replaces both. For example, X ranges 0..1 and -2..0.5 combine into -2..1. The result has
        /// no triangle mesh, and an empty array gives an inverted box.
        /// </summary>
        public static GeometryBody Combine(BrainGeometryInfo[] bodies)
        {
            Vector3 aabb_maximum = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 aabb_minimum = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

            for (int n = 0; n < bodies.Length; n++)
            {
                aabb_maximum.X = Math.Max(bodies[n].AABB.Maximum.X, aabb_maximum.X);
                aabb_maximum.Y = Math.Max(bodies[n].AABB.Maximum.Y, aabb_maximum.Y);
                aabb_maximum.Z = Math.Max(bodies[n].AABB.Maximum.Z, aabb_maximum.Z);
                aabb_minimum.X = Math.Min(bodies[n].AABB.Minimum.X, aabb_minimum.X);
                aabb_minimum.Y = Math.Min(bodies[n].AABB.Minimum.Y, aabb_minimum.Y);
                aabb_minimum.Z = Math.Min(bodies[n].AABB.Minimum.Z, aabb_minimum.Z);
            }

            return new GeometryBody(new BrainGeometryInfo(null, aabb_maximum, aabb_minimum));
        }

        /// <summary>
        /// A null triangle_array leaves TriangleMesh null. Maximum comes before minimum, in the
        /// same order Read uses.
        /// </summary>
        public BrainGeometryInfo(Triangle[] triangle_array, Vector3 maximum, Vector3 minimum)
        {
            if (triangle_array != null)
            {
                m_TriangleMesh = new TriangleMesh(triangle_array);
            }
            m_AABB = new AxisAlignedBoundingBox(maximum, minimum);
            m_Sphere = new Sphere(m_AABB);
            m_Cylinder = new Cylinder(m_AABB);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Reads string tokens until "TOKEN_GEOMETRYINFO_END". Unrecognized tokens are skipped, but
        /// any data following them is not, so the stream must contain only these tokens and their
        /// data. A later box or triangle block replaces an earlier one.
        /// </summary>
        public virtual void Read(ContentReader reader)
        {
            string next_token = null;

            do
            {
                next_token = reader.ReadString();

                if (next_token == "TOKEN_AABB_BEGIN")
                {
                    Vector3 aabb_max = Vector3.Zero;
                    Vector3 aabb_min = Vector3.Zero;

                    // The six floats arrive as maximum X, Y, Z and then minimum X, Y, Z.
                    aabb_max.X = reader.ReadSingle();
                    aabb_max.Y = reader.ReadSingle();
                    aabb_max.Z = reader.ReadSingle();
                    aabb_min.X = reader.ReadSingle();
                    aabb_min.Y = reader.ReadSingle();
                    aabb_min.Z = reader.ReadSingle();
                    m_AABB = new AxisAlignedBoundingBox(aabb_max, aabb_min);
                    m_Sphere = new Sphere(m_AABB);
                    m_Cylinder = new Cylinder(m_AABB);
                }

                if (next_token == "TOKEN_TRIANGLE_BEGIN")
                {
                    // A triangle block is an Int32 count followed by nine floats per triangle:
                    // three points, each X, Y, Z.
                    int triangle_count = reader.ReadInt32();

                    Triangle[] triangle_array = new Triangle[triangle_count];

                    for (int i = 0; i < triangle_count; i++)
                    {
                        triangle_array[i].Points = new Vector3[3];
                        for (int n = 0; n < 3; n++)
                        {
                            triangle_array[i].Points[n].X = reader.ReadSingle();
                            triangle_array[i].Points[n].Y = reader.ReadSingle();
                            triangle_array[i].Points[n].Z = reader.ReadSingle();
                        }
                    }

                    m_TriangleMesh = new TriangleMesh(triangle_array);
                }
            } while (next_token != "TOKEN_GEOMETRYINFO_END");
        }

        /// <summary>
        /// Only the matrix's translation is applied; rotation and scale are ignored. Any overlap
        /// counts, not just full containment. For example, box 0..1 moved by (5,0,0) becomes 5..6
        /// on X, and a sphere at (4.5,0.5,0.5) with radius 0.6 intersects it, so the result is
        /// true.
        /// </summary>
        public bool AABBContainsSphere(Vector3 point, float radius, Matrix matrix)
        {
            Vector3 minimum = AABB.Minimum + matrix.Translation;
            Vector3 maximum = AABB.Maximum + matrix.Translation;

            BoundingBox bb = new BoundingBox(minimum, maximum);
            BoundingSphere bs = new BoundingSphere(point, radius);

            Microsoft.Xna.Framework.ContainmentType type = bb.Contains(bs);
            if (type == Microsoft.Xna.Framework.ContainmentType.Disjoint)
            {
                return false;
            }

            return true;
        }
    }
}
