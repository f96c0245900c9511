/*
 * Builds a spatial tree over triangles that splits boxes only in X and Z, keeping every child at
 * the parent's full Y range. Each node places every triangle into the first child box that
 * ContainsTriangle accepts and recurses into children that got triangles. It stops once both half
 * extents are at most MinimumSubdivision, leaving the triangles at that leaf.
 * FindQuadTreeContainsPoint then walks down from a node to the leaf whose box holds a point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
namespace BrainEngine.Physics
{
    public class TriangleQuadTree
    {
        /// <summary>
        /// Read at every node during construction, so changing it affects only trees built
        /// afterwards.
        /// </summary>
        public static float MinimumSubdivision = 4;
        public AxisAlignedBoundingBox AABB;
        public Triangle[] Triangles;
        public TriangleQuadTree[] QuadTrees;

        /// <summary>
        /// Takes the maximum corner before the minimum. Internal nodes keep Triangles null and
        /// leaves keep QuadTrees null.
        /// </summary>
        public TriangleQuadTree(Triangle[] triangles, Vector3 maximum, Vector3 minimum)
        {
            //seperate all the triangles into thier respective quad trees


            AABB = new AxisAlignedBoundingBox(maximum, minimum);

            Vector3 dimentions = Vector3.Zero;
            dimentions.X = Math.Abs(maximum.X - minimum.X);
            dimentions.Y = Math.Abs(maximum.Y - minimum.Y);
            dimentions.Z = Math.Abs(maximum.Z - minimum.Z);
            //find the halves
            Vector3 half = dimentions / 2;
            //calculate the quadtree corners
            Vector3 qt1_min, qt1_max, qt2_min, qt2_max, qt3_min, qt3_max, qt4_min, qt4_max;

            // Quarters are laid out from the minimum corner: qt1 at the corner, qt2 shifted by
            // half in Z, qt3 by half in X and Z, qt4 by half in X. For min (0,0,0) and max
            // (16,10,16), half is (8,5,8) and qt3 spans X 8..16, Z 8..16.
            qt1_min = minimum;
            qt1_max = qt1_min + half;

            qt2_min = minimum + new Vector3(0, 0, half.Z);
            qt2_max = qt2_min + half;

            qt3_min = minimum + new Vector3(half.X, 0, half.Z);
            qt3_max = qt3_min + half;

            qt4_min = minimum + new Vector3(half.X, 0, 0);
            qt4_max = qt4_min + half;


            qt1_min.Y = qt2_min.Y = qt3_min.Y = qt4_min.Y = minimum.Y;
            qt1_max.Y = qt2_max.Y = qt3_max.Y = qt4_max.Y = maximum.Y;
            
            //added for minimumsubdivision ugliness

            if (half.X <= TriangleQuadTree.MinimumSubdivision)
            {
                // When X is already small, qt1 and qt2 are widened to the full X range, so the
                // node splits only in Z into two halves; for min (0,0,0), max (6,10,16) and
                // MinimumSubdivision 4, qt1 covers Z 0..8 and qt2 Z 8..16, both over X 0..6.
                qt1_max.X = qt1_max.X + half.X;
                qt2_max.X = qt2_max.X + half.X;
            }
            // Likewise a small Z widens qt1 and qt4 to the full Z range, splitting only in X.
            if (half.Z <= TriangleQuadTree.MinimumSubdivision)
            {
                qt1_max.Z = qt1_max.Z + half.Z;
                qt4_max.Z = qt4_max.Z + half.Z;
            }
            //check subdivision stop
            if (half.X <= TriangleQuadTree.MinimumSubdivision && half.Z <= TriangleQuadTree.MinimumSubdivision)
            {
				// Both halves at or below the limit make this a leaf that keeps every triangle
				// handed to it, however many there are.
				Triangles = triangles;
                return;
            }

            // The child boxes are renamed here: qt2_aabb uses the +X quarter (qt4 corners),
            // qt3_aabb the +Z quarter (qt2 corners), qt4_aabb the +X+Z quarter (qt3 corners). So
            // child slots 0 to 3 hold the corner, +X, +Z and +X+Z quarters.
            AxisAlignedBoundingBox qt1_aabb = new AxisAlignedBoundingBox(qt1_max, qt1_min);
            AxisAlignedBoundingBox qt2_aabb = new AxisAlignedBoundingBox(qt4_max, qt4_min);
            AxisAlignedBoundingBox qt3_aabb = new AxisAlignedBoundingBox(qt2_max, qt2_min);
            AxisAlignedBoundingBox qt4_aabb = new AxisAlignedBoundingBox(qt3_max, qt3_min);

            List<Triangle> qt1_triangles = new List<Triangle>();
            List<Triangle> qt2_triangles = new List<Triangle>();
            List<Triangle> qt3_triangles = new List<Triangle>();
            List<Triangle> qt4_triangles = new List<Triangle>();
            foreach (Triangle tri in triangles)
            {
                // Only one axis can be small here, since both small returned above. With X small
                // the candidates are the two Z halves; each triangle goes to the first box that
                // accepts it, and one accepted by neither ends construction with an exception.
                if (half.X <= MinimumSubdivision)
                {
                    if (qt1_aabb.ContainsTriangle(tri))
                    {
                        qt1_triangles.Add(tri);
                    }
                    else if (qt3_aabb.ContainsTriangle(tri))
                    {
                        qt3_triangles.Add(tri);
                    }
                    else
                    {
                        throw new Exception("This should have not happened!!!");
                    }
                }
                else if (half.Z <= MinimumSubdivision)
                {
                    if (qt1_aabb.ContainsTriangle(tri))
                    {
                        qt1_triangles.Add(tri);
                    }
                    else if (qt2_aabb.ContainsTriangle(tri))
                    {
                        qt2_triangles.Add(tri);
                    }
                    else
                    {
                        throw new Exception("This should have not happened!!!");
                    }
                }
                else if (qt1_aabb.ContainsTriangle(tri))
                {
                    // Four-way case: boxes are tried in slot order, so a triangle accepted by more
                    // than one goes to the lower slot; one accepted by none throws after the four
                    // checks are repeated.
                    qt1_triangles.Add(tri);
                }
                else if (qt2_aabb.ContainsTriangle(tri))
                {
                    qt2_triangles.Add(tri);
                }
                else if (qt3_aabb.ContainsTriangle(tri))
                {
                    qt3_triangles.Add(tri);
                }
                else if (qt4_aabb.ContainsTriangle(tri))
                {
                    qt4_triangles.Add(tri);
                }
                else
                {
                    qt1_aabb.ContainsTriangle(tri);
                    qt2_aabb.ContainsTriangle(tri);
                    qt3_aabb.ContainsTriangle(tri);
                    qt4_aabb.ContainsTriangle(tri);
                    throw new Exception("This should have not happened!!!");
                }
            }
            // Slots for quarters that received no triangles stay null.
            QuadTrees = new TriangleQuadTree[4];
            if (qt1_triangles.Count > 0)
            {
                QuadTrees[0] = new TriangleQuadTree(qt1_triangles.ToArray(), qt1_max, qt1_min);
            }
            if (qt2_triangles.Count > 0)
            {
                QuadTrees[1] = new TriangleQuadTree(qt2_triangles.ToArray(), qt4_max, qt4_min);
            }
            if (qt3_triangles.Count > 0)
            {
                QuadTrees[2] = new TriangleQuadTree(qt3_triangles.ToArray(), qt2_max, qt2_min);
            }
            if (qt4_triangles.Count > 0)
            {
                QuadTrees[3] = new TriangleQuadTree(qt4_triangles.ToArray(), qt3_max, qt3_min);
            }
        }
        /// <summary>
        /// A leaf returns itself without checking its own box, so a root that is a leaf returns
        /// itself for any point. Otherwise it descends into the first non-null child, in slot
        /// order, whose box contains the point. It returns null when no child does, for example
        /// over a quarter that received no triangles, and it does not try other children if the
        /// chosen one returns null.
        /// </summary>
        public TriangleQuadTree FindQuadTreeContainsPoint(Vector3 point)
        {
            if (QuadTrees == null)
            {
                return this;
            }
            for (int i = 0; i < 4; i++)
            {
                if (QuadTrees[i] != null)
                {
                    if (QuadTrees[i].AABB.ContainsPoint(point) == true)
                    {
                        return QuadTrees[i].FindQuadTreeContainsPoint(point);
                    }
                }
            }
            //would only be reached if the point is not inside any quad trees
            return null;

        }
    }
}
