/*
 * Builds a coarse spatial index for frustum culling of scene objects. GridCellTree lays a grid of
 * overlapping cells in X and Z over a bounding box, assigns each model to every cell its box
 * touches, and drops empty cells. It hands the remaining cells, with gaps left as nulls, to
 * GridCellDivider, which splits the 2D array into quadrants recursively until each leaf covers at
 * most 2 by 2 cells. Culling walks that tree and skips disjoint nodes. For leaf cells it either
 * marks all of a cell's objects visible or culls each object once per pass, using per-object
 * tested flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BrainEngine;
using BrainEngine.Physics;
using ContainmentType = Microsoft.Xna.Framework.ContainmentType;

namespace BrainEngine.BrainGeometry
{
    /// <summary>
    /// Quadtree node over a rectangle of the cell grid: either mDividers holds four children or
    /// mGridCells holds the leaf's non-null cells, never both.
    /// </summary>
    public class GridCellDivider
    {
        public BoundingBox XNABB;

        private GridCellDivider[] mDividers;
        private List<GridCell> mGridCells = new List<GridCell>();

        

        public GridCellDivider(GridCell[,] cells)
        {
            // Starting from inverted extremes lets the first non-null cell set both corners. If
            // every cell is null, the box stays with min at float.MaxValue and max at
            // float.MinValue.
            Vector3 max = new Vector3(float.MinValue,float.MinValue,float.MinValue);
            Vector3 min = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);
            
            for (int x = 0; x < cells.GetLength(0); x++)
                for (int z = 0; z < cells.GetLength(1); z++)
                {
                    if (cells[x, z] != null)
                    {
                        max.X = Math.Max(cells[x, z].XNABB.Max.X, max.X);
                        max.Y = Math.Max(cells[x, z].XNABB.Max.Y, max.Y);
                        max.Z = Math.Max(cells[x, z].XNABB.Max.Z, max.Z);
                        min.X = Math.Min(cells[x, z].XNABB.Min.X, min.X);
                        min.Y = Math.Min(cells[x, z].XNABB.Min.Y, min.Y);
                        min.Z = Math.Min(cells[x, z].XNABB.Min.Z, min.Z);
                    }
                }

            XNABB = new BoundingBox(min, max);
            
            int d_max_x = cells.GetLength(0);
            int d_max_z = cells.GetLength(1);
            // A node is a leaf once neither side exceeds 2 cells; a side longer than 2 always
            // shrinks when halved, so the recursion ends.
            if (d_max_x <= 2 && d_max_z <= 2)
            {
                for (int x = 0; x < cells.GetLength(0); x++)
                    for (int z = 0; z < cells.GetLength(1); z++)
                    {
                        if (cells[x, z] != null)
                        {
                            mGridCells.Add(cells[x, z]);
                        }
                    }

                return;
            }

            mDividers = new GridCellDivider[4];
            // Integer halving gives the lower quadrants the floor and the upper ones the rest, so
            // a 5 by 3 grid splits into 2x1, 3x1, 2x2 and 3x2 pieces. A side of 1 halves to 0,
            // giving empty children that become leaves with no cells.
            d_max_x /= 2;
            d_max_z /= 2;

            GridCell[,] mCells_Q0 = new GridCell[d_max_x,d_max_z];
            GridCell[,] mCells_Q1 = new GridCell[cells.GetLength(0) - d_max_x, d_max_z];
            GridCell[,] mCells_Q2 = new GridCell[d_max_x,cells.GetLength(1) - d_max_z];
            GridCell[,] mCells_Q3 = new GridCell[cells.GetLength(0) - d_max_x, cells.GetLength(1) - d_max_z];

            for (int x = 0; x < mCells_Q0.GetLength(0); x++)
                for (int z = 0; z < mCells_Q0.GetLength(1); z++)
                {
                    mCells_Q0[x, z] = cells[x, z];
                }

            // Q1 takes the upper X half, Q2 the upper Z half and Q3 both, with indices offset back
            // into the parent array.
            for (int x = 0; x < mCells_Q1.GetLength(0); x++)
                for (int z = 0; z < mCells_Q1.GetLength(1); z++)
                {
                    mCells_Q1[x, z] = cells[d_max_x + x, z];
                }

            for (int x = 0; x < mCells_Q2.GetLength(0); x++)
                for (int z = 0; z < mCells_Q2.GetLength(1); z++)
                {
                    mCells_Q2[x, z] = cells[x, d_max_z + z];
                }
            
            for (int x = 0; x < mCells_Q3.GetLength(0); x++)
                for (int z = 0; z < mCells_Q3.GetLength(1); z++)
                {
                    mCells_Q3[x, z] = cells[d_max_x + x, d_max_z + z];
                }

            mDividers[0] = new GridCellDivider(mCells_Q0);
            mDividers[1] = new GridCellDivider(mCells_Q1);
            mDividers[2] = new GridCellDivider(mCells_Q2);
            mDividers[3] = new GridCellDivider(mCells_Q3);
        }

        /// <summary>
        /// Every node test and leaf-cell test adds to EngineStatistics.QuadNodeCullTests. A node
        /// fully inside the frustum still descends, so only leaf cells decide visibility.
        /// </summary>
        public void Cull(ref BrainFrustum frustum,CullPass cullpass)
        {
            EngineStatistics.QuadNodeCullTests++;
            ContainmentType node_containment = frustum.Contains(XNABB);

            // A disjoint node leaves all objects beneath it untouched in this pass.
            if (node_containment == ContainmentType.Disjoint)
            {
                return;
            }

            else if (mDividers != null)
            {
                for (int i = 0; i < mDividers.Length; i++)
                {
                    mDividers[i].Cull(ref frustum,cullpass);
                }

                return;
            }

            // Leaf cells that are disjoint from the frustum do nothing.
            for (int i = 0; i < mGridCells.Count; i++)
            {
                EngineStatistics.QuadNodeCullTests++;
                ContainmentType containment = frustum.Contains(mGridCells[i].XNABB);
                if (containment == ContainmentType.Contains)
                {
                    // A cell fully inside marks all its objects visible without per-object tests.
                    mGridCells[i].DisableCull(cullpass);
                }
                else if (containment == ContainmentType.Intersects)
                {
                        // Partial overlap falls back to testing each object individually.
                        mGridCells[i].DoFurtherCullingDuetoIntersect(
                            ref frustum,cullpass);
                }
            }
        }
    }

    /// <summary>
    /// One grid cell: a box plus the objects whose boxes touch it. Because neighbouring cells
    /// overlap, one object can sit in several cells.
    /// </summary>
    public class GridCell
    {
        public BoundingBox XNABB;

        public int IndexX;
        public int IndexZ;

        public List<BrainSceneObject> Objects = new List<BrainSceneObject>(100);

        public GridCell(Vector3 min, Vector3 max)
        {
            XNABB = new BoundingBox(min, max);
        }

        /// <summary>
        /// Runs an object's own cull only if it has not yet been tested for this pass, then sets
        /// the flag so other cells holding it skip it. Scene uses HelperCullTested; any other pass
        /// value uses HelperShadowCullTested.
        /// </summary>
        public void DoFurtherCullingDuetoIntersect(ref BrainFrustum frustum, CullPass cullpass)
        {
            if (cullpass == CullPass.Scene)
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    if (!Objects[i].HelperCullTested)
                    {
                        Objects[i].Cull(ref frustum, cullpass);
                        Objects[i].HelperCullTested = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    if (!Objects[i].HelperShadowCullTested)
                    {
                        Objects[i].Cull(ref frustum, cullpass);
                        Objects[i].HelperShadowCullTested = true;
                    }
                }
            }
        }

        public void DisableCull(CullPass cullpass)
        {
            // The braceless if governs only the loop below it, and the else covers every non-Scene
            // pass. Setting the tested flag stops a later intersecting cell from culling these
            // objects again.
            if(cullpass == CullPass.Scene)
            for (int i = 0; i < Objects.Count; i++)
            {
                Objects[i].Culled = false;
                Objects[i].HelperCullTested = true;
            }
            else
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    Objects[i].ShadowCameraCulled = false;
                    Objects[i].HelperShadowCullTested = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the cells for one set of objects and owns the root divider used for culling.
    /// </summary>
    public class GridCellTree
    {
        /// <summary>
        /// Cell pitch in world units along X and Z. Each cell is 4 units wide, because it extends 1
        /// unit past its pitch on both sides.
        /// </summary>
        const float Size = 2f;

        int mCellsX;
        int mCellsZ;

        GridCellDivider mDivider;

        List<GridCell> mGridCells = new List<GridCell>();

        public GridCellTree(GridCellTree parent, BrainSceneObject[] objects, 
            BrainEngine.Physics.AxisAlignedBoundingBox aabb)
        {
            // Both checks throw a plain Exception; an empty object array gives one with an empty
            // message.
            if (objects.Length == 0)
                throw new Exception("");

            if (aabb == null)
                throw new Exception("aab must not be null");

            // For example, a box 7 units long in X gives (int)(7/2)+1 = 4 columns, covering 8
            // units of pitch.
            mCellsX = (int)(aabb.Length.X / Size) + 1;
            mCellsZ = (int)(aabb.Length.Z / Size) + 1;

            for (int x = 0; x < mCellsX; x++)
            {
                for (int z = 0; z < mCellsZ; z++)
                {
                    // Cell x spans Minimum.X + 2x - 1 to Minimum.X + 2x + 3, overlapping each
                    // neighbour by 2 units. In Y the cell spans the whole box plus 1 unit below
                    // and above.
                    GridCell cell = new GridCell(
                        aabb.Minimum + new Vector3(x * Size - 1f, -1, z * Size - 1f),
                        aabb.Minimum + new Vector3((x + 1) * Size + 1f,
                            aabb.Maximum.Y - aabb.Minimum.Y + 1, (z + 1) * Size + 1f));
                    cell.IndexX = x;
                    cell.IndexZ = z;
                    mGridCells.Add(cell);
                    
                    for (int i = 0; i < objects.Length; i++)
                    {
                        // Only BrainSceneObjectModel instances are placed, using their physics
                        // body box. An object goes into every cell it is not disjoint from.
                        BrainSceneObjectModel model = objects[i] as BrainSceneObjectModel;
                        if (model != null)
                        {
                            BoundingBox xnabb = model.GeometryBody.AABB.XNABB;

                            ContainmentType containment = cell.XNABB.Contains(xnabb);
                            if (containment != ContainmentType.Disjoint)
                            {
                                cell.Objects.Add(objects[i]);
                            }
                        }
                    }
                }
            }

            // Every object whose ObjectType is Model must have landed in some cell; otherwise
            // construction throws.
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].ObjectType == BrainSceneObjectType.Model)
                {
                    bool find = false;
                    for (int j = 0; j < mGridCells.Count; j++)
                        if (mGridCells[j].Objects.Contains(objects[i]))
                            find = true;
                    if (!find)
                        throw new Exception("");
                }
            }

            // Iterates over a snapshot because cells are removed from mGridCells inside the loop.
            var cells_copy = mGridCells.ToArray();
            for (int i = 0; i < cells_copy.Length; i++)
            {
                if (cells_copy[i].Objects.Count == 0)
                    mGridCells.Remove(cells_copy[i]);
            }

            // Removed cells leave null slots at their grid index, which the divider skips when
            // computing bounds and collecting leaf cells.
            GridCell[,] cells = new GridCell[mCellsX, mCellsZ];
            for (int i = 0; i < mGridCells.Count; i++)
            {
                cells[mGridCells[i].IndexX, mGridCells[i].IndexZ] = mGridCells[i];
            }

            mDivider = new GridCellDivider(cells);
        }

        public void Cull(ref BrainFrustum frustum,CullPass cullpass)
        {
            mDivider.Cull(ref frustum,cullpass);
        }
    }
}
