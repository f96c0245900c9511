/*
 * Builds a spatial tree over scene objects by splitting boxes into four quarters in X and Z, and
 * uses it to cull objects against a frustum in two passes. The constructor recurses, placing each
 * model in every quarter its bounds touch, and keeps objects only in leaves. CullPass1 must run
 * before CullPass2 for the same pass: it marks nodes inside or outside the frustum and pre-flags
 * objects of fully contained leaves. CullPass2 then descends only through unmarked nodes and culls
 * each leaf object not yet tested. Scene and shadow passes keep separate node flags and separate
 * per-object tested flags.
 */
using System;
using System.Collections.Generic;
using BrainEngine.Physics;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGeometry
{
    public class QuadTree
    {
        public const int MaxDepth = 3;
        /// <summary>
        /// The root has depth 0 and each child has its parent's depth plus one.
        /// </summary>
        private int m_Depth;
        private AxisAlignedBoundingBox m_AABB;
        private QuadTree[] m_Nodes;
        private QuadTree m_Parent;
        /// <summary>
        /// XNA copy of this node's bounds, used for the frustum test in CullPass1.
        /// </summary>
        private BoundingBox m_XNABB;
        /// <summary>
        /// Filled only in leaves; the constructor returns early with objects only when it stops
        /// subdividing, so interior nodes keep this list empty.
        /// </summary>
        private List<BrainSceneObject> m_Objects = new List<BrainSceneObject>();

        /// <summary>
        /// Written by CullPass1 and read by CullPass2 to skip a whole subtree that lies outside the
        /// frustum, one flag per pass.
        /// </summary>
        private bool mCulled = false;
        private bool mShadowCulled = false;

        #region Construction
        public QuadTree(QuadTree parent, BrainSceneObject[] objects, AxisAlignedBoundingBox aabb)
        {
            // Children are only created for non-empty quarters, so this guard applies to the
            // caller's root array.
            if (objects.Length == 0)
                throw new Exception("");

            if (aabb == null)
                throw new Exception("aab must not be null");

            m_Parent = parent;
            m_AABB = aabb;

            if (m_Parent != null)
                m_Depth = m_Parent.m_Depth + 1;
            else
                m_Depth = 0;

            m_XNABB = new BoundingBox(m_AABB.Minimum, m_AABB.Maximum);

            // Stops subdividing when the array holds five or fewer entries (nulls included) or the
            // box spans 13 or less in both X and Z. A 24 by 24 root splits once into 12 by 12
            // quarters, which become leaves.
            if (objects.Length <= 5 || (m_AABB.Length.X <= 13 && m_AABB.Length.Z <= 13))
            {
                m_Objects.AddRange(objects);
                return;
            }

            Vector3 center = m_AABB.Minimum + (m_AABB.Maximum - m_AABB.Minimum) / 2;

            // The first argument is the corner with larger coordinates, as on the Y-tightening
            // line below. With X and Z from 0 to 40 and centre 20, quarter 0 is X 0..20, Z 20..40;
            // 1 is X 20..40, Z 20..40; 2 is X 0..20, Z 0..20; 3 is X 20..40, Z 0..20.
            AxisAlignedBoundingBox[] nd_aabb = new AxisAlignedBoundingBox[4];

            //create nodes

            nd_aabb[0] = new AxisAlignedBoundingBox(new Vector3(center.X, m_AABB.Maximum.Y, m_AABB.Maximum.Z), new Vector3(m_AABB.Minimum.X, m_AABB.Minimum.Y, center.Z));

            nd_aabb[1] = new AxisAlignedBoundingBox(new Vector3(m_AABB.Maximum.X, m_AABB.Maximum.Y, m_AABB.Maximum.Z), new Vector3(center.X, m_AABB.Minimum.Y, center.Z));

            nd_aabb[2] = new AxisAlignedBoundingBox(new Vector3(center.X, m_AABB.Maximum.Y, center.Z), new Vector3(m_AABB.Minimum.X, m_AABB.Minimum.Y, m_AABB.Minimum.Z));

            nd_aabb[3] = new AxisAlignedBoundingBox(new Vector3(m_AABB.Maximum.X, m_AABB.Maximum.Y, center.Z), new Vector3(center.X, m_AABB.Minimum.Y, m_AABB.Minimum.Z));


            List<BrainSceneObject>[] objs = new List<BrainSceneObject>[4];
            m_Nodes = new QuadTree[4];

            for (int i = 0; i < nd_aabb.Length; i++)
            {
                objs[i] = new List<BrainSceneObject>();

                // Every model whose box touches quarter i is added to it, so a model straddling a
                // split line lands in several children and in several leaves.
                for (int j = 0; j < objects.Length; j++)
                {
                    if (objects[j] != null)
                    {
                        if (objects[j] is BrainSceneObjectModel)
                        {
                            BrainSceneObjectModel model = objects[j] as BrainSceneObjectModel;
                            BoundingBox xnabb = model.GeometryBody.AABB.XNABB;
                            ContainmentType contains = nd_aabb[i].XNABB.Contains(xnabb);
                            if (contains != ContainmentType.Disjoint)
                            {
                                objs[i].Add(objects[j]);
                            }
                        }
                    }
                }

                // Starting from the extreme float values means the first model sets the range; an
                // empty quarter keeps these values but gets no child node.
                Vector3 objectMaximum = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                Vector3 objectMinimum = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

                for (int j = 0; j < objs[i].Count; j++)
                {
                    if (objs[i][j].ObjectType == BrainSceneObjectType.Model)
                    {
                        BrainSceneObjectModel model = objs[i][j] as BrainSceneObjectModel;

                        objectMaximum.X = Math.Max(model.GeometryBody.AABB.Maximum.X, objectMaximum.X);
                        objectMaximum.Y = Math.Max(model.GeometryBody.AABB.Maximum.Y, objectMaximum.Y);
                        objectMaximum.Z = Math.Max(model.GeometryBody.AABB.Maximum.Z, objectMaximum.Z);
                        objectMinimum.X = Math.Min(model.GeometryBody.AABB.Minimum.X, objectMinimum.X);
                        objectMinimum.Y = Math.Min(model.GeometryBody.AABB.Minimum.Y, objectMinimum.Y);
                        objectMinimum.Z = Math.Min(model.GeometryBody.AABB.Minimum.Z, objectMinimum.Z);
                    }
                }

                // Keeps the quarter's X and Z but shrinks its Y range to the models inside it. If
                // those models span Y 2..7 under a parent spanning 0..50, the child box spans
                // 2..7, which tightens its frustum test.
                nd_aabb[i] = new AxisAlignedBoundingBox(new Vector3(nd_aabb[i].Maximum.X, objectMaximum.Y, nd_aabb[i].Maximum.Z), new Vector3(nd_aabb[i].Minimum.X, objectMinimum.Y, nd_aabb[i].Minimum.Z));
            }

            // A model whose bounds touch none of the quarters, for example one lying outside this
            // node's box, makes construction throw instead of being dropped silently.
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null && objects[i].ObjectType == BrainSceneObjectType.Model)
                {
                    bool found = false;

                    for (int ni = 0; ni < objs.Length; ni++)
                    {
                        if (objs[ni].Contains(objects[i]))
                            found = true;
                    }

                    if (!found)
                        throw new Exception("failed to put object in quadtree");
                }
            }

            // Quarters with no models stay null in m_Nodes, so each traversal checks for null
            // children.
            for (int ni = 0; ni < objs.Length; ni++)
            {
                if (objs[ni].Count != 0)
                {
                    m_Nodes[ni] = new QuadTree(this, objs[ni].ToArray(), nd_aabb[ni]);
                }
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Marks every object in this subtree as tested for the given pass and sets its culled flag
        /// for that pass. CullPass1 calls it only on fully contained leaves, so those objects skip
        /// per-object culling in CullPass2.
        /// </summary>
        private void FlagAllSubOjects(bool culled, CullPass cullpass)
        {
            if (m_Objects != null)
            {
                for (int i = 0; i < m_Objects.Count; i++)
                {
                    switch (cullpass)
                    {
                        case CullPass.Scene:
                            m_Objects[i].Culled = culled;
                            m_Objects[i].HelperCullTested = true;
                            break;
                        case CullPass.Shadow:
                            m_Objects[i].ShadowCameraCulled = culled;
                            m_Objects[i].HelperShadowCullTested = true;
                            break;
                    }
                }
            }

            if (m_Nodes != null)
            {
                for (int i = 0; i < m_Nodes.Length; i++)
                {
                    if (m_Nodes[i] != null)
                    {
                        m_Nodes[i].FlagAllSubOjects(culled, cullpass);
                    }
                }
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Tests this node's box against the frustum and records the result in the pass's node
        /// flag, recursing into children only when the node is not disjoint.
        /// </summary>
        public void CullPass1(ref BrainFrustum frustum, CullPass cullpass)
        {
            EngineStatistics.QuadNodeCullTests++;
            ContainmentType type = frustum.Contains(m_XNABB);

            if (type != ContainmentType.Disjoint)
            {
                if (cullpass == CullPass.Scene)
                {
                    mCulled = false;
                }
                else
                {
                    mShadowCulled = false;
                }

                if (m_Nodes != null)
                {
                    for (int i = 0; i < m_Nodes.Length; i++)
                    {
                        if (m_Nodes[i] != null)
                            m_Nodes[i].CullPass1(ref frustum, cullpass);
                    }
                }
                else
                {
                    // An intersecting leaf returns without flagging, so its objects stay
                    // untested and CullPass2 culls each one. A fully contained leaf marks all of
                    // them visible and tested, so they skip per-object culling.
                    if (type == ContainmentType.Intersects)
                        return;

                    FlagAllSubOjects(false, cullpass);
                }

            }
            else
            {
                // Children are not visited, so their flags keep older values; CullPass2 never
                // reaches them because it stops at this node.
                if (cullpass == CullPass.Scene)
                {
                    mCulled = true;
                }
                else
                {
                    mShadowCulled = true;
                }
            }
        }

        /// <summary>
        /// Walks the nodes left unculled by CullPass1 and calls Cull on each leaf object whose
        /// tested flag for this pass is still false.
        /// </summary>
        public void CullPass2(ref BrainFrustum frustum, CullPass cullpass)
        {
            if (cullpass == CullPass.Scene)
            {
                if (mCulled)
                {
                    return;
                }
            }
            else
            {
                if (mShadowCulled)
                {
                    return;
                }
            }
            

            if (m_Nodes != null)
            {
                for (int i = 0; i < m_Nodes.Length; i++)
                {
                    if (m_Nodes[i] != null)
                    {
                        m_Nodes[i].CullPass2(ref frustum, cullpass);
                    }
                }
            }
            else
            {
                if (m_Objects.Count > 0)
                {
                    if (cullpass == CullPass.Scene)
                    {
                        for (int i = 0; i < m_Objects.Count; i++)
                        {
                            // Setting the flag after culling means a model shared by several
                            // leaves is culled only once per pass. This class only ever sets the
                            // tested flags to true and never clears them.
                            if (!m_Objects[i].HelperCullTested)
                            {
                                m_Objects[i].Cull(ref frustum, cullpass);
                                m_Objects[i].HelperCullTested = true;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m_Objects.Count; i++)
                        {
                            if (!m_Objects[i].HelperShadowCullTested)
                            {
                                m_Objects[i].Cull(ref frustum, cullpass);
                                m_Objects[i].HelperShadowCullTested = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
