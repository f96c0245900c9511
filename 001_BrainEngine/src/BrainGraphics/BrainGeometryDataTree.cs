using System;
using System.Collections.Generic;
using System.Linq;

using BrainEngine.Graphics;
using BrainEngine;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Main tree containing all the geometry classes
    /// </summary>
    internal class BrainGeometryDataTree
    {
        #region Variables

        /// <summary>
        /// Array of shader keys
        /// </summary>
        private ShaderGroup[] m_ShaderList;

        #endregion

        #region MaterialGroup class

        /// <summary>
        /// Finite group. created when a geomety is added and an appropriate material group hasn't been found.
        /// 
        /// This differes from BrainRenderGeometryShaderGroup, as it does not store geometry references but items
        /// where the shaders are stored locally within each item
        /// </summary>
        private class MaterialGroup
        {
            #region Variables
            /// <summary>
            /// Null while the group is unused; Remove resets it to null when the last object
            /// leaves.
            /// </summary>
            internal BrainMaterial Material;

            //Geomety objects
            internal List<Geom> Objects;

            //true if this MaterialGroup is being used.
            public bool Used;

            #endregion

            //Constructor
            public MaterialGroup()
            {
                // sizes of buffers are static changed to 300 to cut down on resize interations creation of list
                Objects = new List<Geom>(300);
            }
        }

        #endregion

        #region ShaderGroup class

        /// <summary>
        /// Simple class containing the shader, and a group of materials that utilise it
        /// </summary>
        private class ShaderGroup
        {
            #region Variables

            /// <summary>
            /// Pointer to the effect
            /// </summary>
            internal BrainEffect Shader;

            internal List<MaterialGroup> MaterialGroups;

            #endregion

            #region Constructor

            /// <summary>
            /// Constructor. 
            /// 
            /// Fills the material group with a pre-determined number of empty materials
            /// </summary>
            internal ShaderGroup(BrainEffect shader)
            {
                Shader = shader;
                // Capacity is set to 100, and the loop below fills exactly that many empty groups,
                // so a shader can hold at most 100 distinct materials at once; Add never grows
                // this list.
                MaterialGroups = new List<MaterialGroup>(100);

                // Reads Capacity rather than Count because Count is still zero at this point.
                for (int i = 0; i < MaterialGroups.Capacity; i++)
                    MaterialGroups.Add(new MaterialGroup());
            }

            #endregion
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds one ShaderGroup per entry of shader_array, in the same order, so m_ShaderList[i]
        /// lines up with index i of the render tree's Shaders array that FillRenderList walks in
        /// parallel.
        /// </summary>
        internal BrainGeometryDataTree(BrainEffect[] shader_array)
        {
            m_ShaderList = new ShaderGroup[shader_array.Length];

            for (int i = 0; i < shader_array.Length; i++)
                m_ShaderList[i] = new ShaderGroup(shader_array[i]);
        }

        #endregion

        #region further methods

        /// <summary>
        /// Called by the BrainViewport when the BrainGeometryDataTree needs to updated the render structures
        /// </summary>
        internal void FillRenderList(BrainGeometryRenderTree c)
        {
            // Cleared first so the flag only reports drawables found in this pass; it is set again
            // below only when some material group gets at least one visible item.
            c.HasDrawable = false;

            BrainRenderGeometryShaderGroup shaderGroup;
            MaterialGroup materialGroup;
            Geom geom;
            BrainRenderGeometryMaterialGroup renderMaterialGroup = null;
            BrainRenderGeometryItem renderItem;

            //Shader count should match.
            int shader_count = c.Shaders.Length;
            int material_count;
            int geom_count;

            bool useShadows = false;

            List<MaterialGroup> materialGroups;
            List<Geom> geoms;

            int bufferID = c.BufferID;

            #region Process shadow stage

            //init
            List<BrainRenderGeometryItem> renderShadows = null;
            List<BrainRenderGeometryItem> renderItems = null;
            
            
            // Read once per fill so the whole frame uses one shadow decision, even if the setting
            // changes mid-pass.
            if (BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
                useShadows = true;

            #endregion

            #region Process material groups

            //loop;
            for (int i = 0; i < shader_count; i++)
            {
                // Index i is assumed to address the same shader in c.Shaders and m_ShaderList; the
                // loop bound comes from c.Shaders, so the render tree must not have more shaders
                // than this tree.
                shaderGroup = c.Shaders[i];
                shaderGroup.HasDrawable = false;
                material_count = m_ShaderList[i].MaterialGroups.Count;
                materialGroups = m_ShaderList[i].MaterialGroups;

                //within shader check each material, and check against the shader
                for (int j = 0; j < material_count; j++)
                {
                    materialGroup = materialGroups[j];

                    #region Process material group

                    if (materialGroup.Used)
                    {
                        // Reset per material group so a pooled render group is taken lazily, only
                        // once this group yields its first visible item or shadow caster; groups
                        // with nothing to draw add no entry to shaderGroup.Materials.
                        renderMaterialGroup = null;
                        geom_count = materialGroup.Objects.Count;
                        geoms = materialGroup.Objects;

                        //loop all geoms looking for those within the viewport
                        for (int k = 0; k < geom_count; k++)
                        {
                            geom = geoms[k];
                            // Stays null when the geom is culled from the main view, which the
                            // shadow part below uses to tell whether the item was already prepared
                            // this pass.
                            renderItem = null;

                            #region Main render

                            if (!geom.Culled)
                            {
                                //dont add if the geometry is visibly disabled, or alpha is zero

                                if (geom.IsDisabledOrAlphaIsZero())
                                    continue;

                                // The same lazy creation also appears in the shadow part;
                                // whichever path reaches it first creates the group, and both item
                                // lists are bound at that moment.
                                if (renderMaterialGroup == null)
                                {
                                    renderMaterialGroup = BrainRenderGeometryMaterialGroup.GetPoolItem(bufferID);
                                    renderMaterialGroup.MaterialData.FillFromMaterial(materialGroup.Material);

                                    //add to shadergroup
                                    shaderGroup.Materials.Add(renderMaterialGroup);

                                    //just used another pointer to point to the items list on the render material group.
                                    renderItems = renderMaterialGroup.Items;
                                    renderShadows = renderMaterialGroup.ShadowCasters;
                                }

                                //was it processed? 
                                renderItem = geom.RenderItem;

                                // A geom that needs filling has its whole render buffer rebuilt;
                                // otherwise only the highlight alpha is copied, since that may
                                // change each frame without a refill.
                                if (geom.RequiresFilling == true)
                                    geom.FillRenderBuffer();
                                else
                                    renderItem.HighlightColorAlpha = geom.HighlightColorAlpha;

                                //we can safely add it though
                                renderItems.Add(renderItem);
                            }

                            #endregion

                            #region Shadow part

                            // A geom can be culled from the camera but still inside the shadow
                            // camera, so it may end up only in ShadowCasters and not in Items.
                            if (!geom.ShadowCameraCulled && geom.CastShadow)
                            {
                                // With shadows switched off in the engine settings, no shadow
                                // casters are collected at all.
                                if (useShadows)
                                {
                                    //was it processed? 
                                    if (renderItem == null)
                                    {
                                        //dont add if the geometry is visibly disabled, or alpha is zero
                                        if (geom.IsDisabledOrAlphaIsZero())
                                            continue;

                                        // Reached when no earlier geom in this material group was
                                        // visible, so the render group has to be created here for
                                        // a shadow-only caster.
                                        if (renderMaterialGroup == null)
                                        {
                                            renderMaterialGroup = BrainRenderGeometryMaterialGroup.GetPoolItem(bufferID);
                                            renderMaterialGroup.MaterialData.FillFromMaterial(materialGroup.Material);

                                            //add to shadergroup
                                            shaderGroup.Materials.Add(renderMaterialGroup);

                                            //just used another pointer to point to the items list on the render material group.
                                            renderItems = renderMaterialGroup.Items;
                                            renderShadows = renderMaterialGroup.ShadowCasters;
                                        }

                                        //was it processed? 
                                        renderItem = geom.RenderItem;

                                        // Only the shadow buffer is filled for a caster that was
                                        // not drawn in the main view; a caster already handled
                                        // above reuses the item it filled there.
                                        if (geom.RequiresFilling == true)
                                            geom.FillShadowBuffer(renderItem, bufferID);
                                    }

                                    //we can safely add it though
                                    renderShadows.Add(renderItem);
                                }
                            }

                            #endregion
                        }

                        //was anything added?
                        if (renderMaterialGroup != null && renderMaterialGroup.Items.Count > 0)
                        {
                            // A group holding only shadow casters does not set these flags,
                            // because the test looks at Items alone.
                            c.HasDrawable = true;
                            renderMaterialGroup.HasDrawable = true;
                            shaderGroup.HasDrawable = true;
                        }
                    }

                    #endregion
                }
            }

            #endregion
        }

        /// <summary>
        /// Updates the shader for a geometry
        /// </summary>
        internal void UpdateGeomShader(Geom geometry)
        {
            // Removal first, then re-adding, lets Add place the geom under its current FrameShader
            // and material; Add does not check or clear an old placement itself.
            Remove(geometry);
            Add(geometry);
        }

        /// <summary>
        /// adds a geometry item into the tree
        /// </summary>
        internal void Add(Geom geometry)
        {
            //1) Find a material group
            for (int shaderIndex = 0; shaderIndex < m_ShaderList.Length; shaderIndex++)
            {
                // Shaders and materials are matched by reference equality, so an equal but
                // distinct effect or material object is treated as a different key.
                if (geometry.FrameShader == this.m_ShaderList[shaderIndex].Shader)
                {
                    //loop material groups
                    for (int mGroupIndex = 0; mGroupIndex < m_ShaderList[shaderIndex].MaterialGroups.Count; mGroupIndex++)
                    {
                        // Only groups marked Used take part; an unused group may still hold a
                        // stale material that must not match.
                        if (m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Used &&
                            m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Material == geometry.BrainMaterial)
                        {
                            //add
                            if (m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Objects.Contains(geometry))
                                throw new Exception("Attempting to add a geometry item AGAIN in the data manager...");

                            // Returns at the first match, so a geom is added to at most one group.
                            m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Objects.Add(geometry);
                            return;
                        }
                    }
                }
            }

            //find an empty material group 
            for (int shaderIndex = 0; shaderIndex < m_ShaderList.Length; shaderIndex++)
            {
                if (geometry.FrameShader == this.m_ShaderList[shaderIndex].Shader)
                {
                    // Capacity equals the 100 groups made in the constructor, so this scans every
                    // preallocated slot.
                    for (int mGroupIndex = 0; mGroupIndex < m_ShaderList[shaderIndex].MaterialGroups.Capacity; mGroupIndex++)
                    {
                        if (!m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Used)
                        {
                            // Claims the first free slot; the checks above ensured no used group
                            // for this shader already holds this material.
                            m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Used = true;
                            m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Material = geometry.BrainMaterial;
                            m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Objects.Add(geometry);

                            // A freshly claimed group must hold only this geom; a larger count
                            // means it was marked unused while still holding objects.
                            if (m_ShaderList[shaderIndex].MaterialGroups[mGroupIndex].Objects.Count != 1)
                                throw new Exception("m_ShaderList[a].MaterialGroups[b].Objects.Add(geometry);");

                            return;
                        }
                    }
                }
            }


            // Reached when no shader matches the geom's FrameShader or all 100 material groups of
            // that shader are taken; the geom is then left out of the tree, with no exception.
            Console.Write("Failed to add geom to tree, either shader list does not process this shader or material has not been included in this shader");
        }

        /// <summary>
        /// Adds an array of geometry items to the tree
        /// </summary>
        internal void Add(Geom[] geometry_array)
        {
            // Each item goes through the single Add, so a repeated geom in the array throws from
            // its duplicate check.
            for (int i = 0; i < geometry_array.Length; i++)
                Add(geometry_array[i]);
        }

        /// <summary>
        /// Removes a geom from the tree
        /// </summary>
        /// <param name="geometry">Geometry that needs to be removed</param>
        /// <returns>How many objects were removed</returns>
        internal int Remove(Geom geometry)
        {
            int ret_value = 0;

            for (int i = 0; (i < m_ShaderList.Length); i++)
            {
                for (int j = 0; (j < this.m_ShaderList[i].MaterialGroups.Count); j++)
                {
                    // Searches every shader and group rather than just the geom's current keys, so
                    // it still finds the geom after its shader or material changed; the count
                    // tells how many copies were removed.
                    if (m_ShaderList[i].MaterialGroups[j].Objects.Remove(geometry))
                        ret_value++;

                    // Any empty group is released here, including ones that were already unused,
                    // which keeps Used false exactly when Objects is empty.
                    if (m_ShaderList[i].MaterialGroups[j].Objects.Count == 0)
                    {
                        m_ShaderList[i].MaterialGroups[j].Used = false;
                        m_ShaderList[i].MaterialGroups[j].Material = null;
                    }
                }
            }

            //return result
            return ret_value;
        }

        #endregion
    }
}
