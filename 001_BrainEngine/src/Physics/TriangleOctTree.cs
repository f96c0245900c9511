/*
 * Builds an octree over a set of triangles by recursion. Each node keeps its box, and until
 * max_subdivision is reached it splits that box into eight equal children. Each child receives the
 * triangles its box accepts through ContainsAtLeastOnePointInTriangle, and only children that
 * receive any are built. Inner nodes keep OctTrees, with null entries for empty octants, while
 * only nodes at the depth limit keep a Triangles array. A triangle accepted by several children is
 * stored in each of them, and one accepted by none appears in no leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace BrainEngine.Physics
{
    public class TriangleOctTree
    {
        AxisAlignedBoundingBox AABB;
        protected int m_AABBNewtonPtr;
        public Triangle[] Triangles;
        protected int m_TrianglesNewtonPtr;
        public TriangleOctTree[] OctTrees;

        public TriangleOctTree(Triangle[] triangles, Vector3 maximum, Vector3 minimum, int max_subdivision, int current_subdivision)
        {
            // The box constructor takes the maximum corner first.
            AABB = new AxisAlignedBoundingBox(maximum, minimum);

            if (current_subdivision < max_subdivision)
            {
                Vector3 dimension = Vector3.Zero;
                Vector3 half_dimension = Vector3.Zero;

                dimension.X = Math.Abs(maximum.X - minimum.X);
                dimension.Y = Math.Abs(maximum.Y - minimum.Y);
                dimension.Z = Math.Abs(maximum.Z - minimum.Z);
                // The sizes are absolute values; each child steps from the minimum corner toward
                // the maximum on every axis.
                half_dimension = dimension / 2;

                OctTrees = new TriangleOctTree[8];

                Vector3[] maximums = new Vector3[8];
                Vector3[] minimums = new Vector3[8];

                // The lower Y half holds children 0 to 3, going around X and Z from the minimum
                // corner; 4 to 7 repeat that order in the upper half. For a box from (0,0,0) to
                // (8,8,8), child 2 spans (4,0,4) to (8,4,8).
                minimums[0] = minimum;
                maximums[0] = minimums[0] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[1] = minimum + new Vector3(0.0f, 0.0f, half_dimension.Z);
                maximums[1] = minimums[1] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[2] = minimum + new Vector3(half_dimension.X, 0.0f, half_dimension.Z);
                maximums[2] = minimums[2] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[3] = minimum + new Vector3(half_dimension.X, 0.0f, 0.0f);
                maximums[3] = minimums[3] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[4] = minimum + new Vector3(0.0f, half_dimension.Y, 0.0f);
                maximums[4] = minimums[4] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[5] = minimum + new Vector3(0.0f, half_dimension.Y, half_dimension.Z);
                maximums[5] = minimums[5] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[6] = minimum + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);
                maximums[6] = minimums[6] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                minimums[7] = minimum + new Vector3(half_dimension.X, half_dimension.Y, 0.0f);
                maximums[7] = minimums[7] + new Vector3(half_dimension.X, half_dimension.Y, half_dimension.Z);

                for (int index = 0; index < 8; index++)
                {
                    // check if it contains triangles
                    AxisAlignedBoundingBox AABB = new AxisAlignedBoundingBox(maximums[index], minimums[index]);
                    // The list is sized for the worst case, in which every parent triangle falls
                    // into this child; the local AABB declared above hides the node's own box
                    // field.
                    List<Triangle> triangles_contained = new List<Triangle>(triangles.Length);

                    foreach (Triangle triangle in triangles)
                    {
                        if (AABB.ContainsAtLeastOnePointInTriangle(triangle))
                        {
                            triangles_contained.Add(triangle);
                        }
                    }

                    // Empty octants stay null, so anyone walking OctTrees must check each entry.
                    if (triangles_contained.Count > 0)
                    {
                        // The depth goes up by one per level: starting at 0 with a limit of 3,
                        // leaves sit three levels down, at most 512 of them.
                        OctTrees[index] = new TriangleOctTree(triangles_contained.ToArray(), maximums[index], minimums[index], max_subdivision, current_subdivision + 1);
                    }
                }
            }
            else
            {
                // A leaf keeps the array it was given rather than a copy.
                Triangles = triangles;
            }
        }
    }
}
