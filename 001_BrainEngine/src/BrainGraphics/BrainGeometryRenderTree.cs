/*
 * Groups drawable geometry items for one buffer by effect and then by material, and draws them in
 * a main pass and in two shadow passes. The constructor builds one shader group per effect, in the
 * same order as the array it is given. Each frame, items are filed into the material groups,
 * Render or the shadow methods walk shader groups, then materials, then items, and EmptyPools
 * clears everything for the next fill. Render leaves the actual draws to each shader group. The
 * shadow methods bind each item's vertex and index buffers themselves, upload its matrices through
 * the caller's effect parameters, and commit before every draw call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// BrainGeometryRenderTree store all drawable by shader, material and buffer
    /// </summary>
    /// <remarks>BrainRenderGeometryItem</remarks>
    internal class BrainGeometryRenderTree
    {
        /// <summary>
        /// One group per effect passed to the constructor, in the same order; the array length
        /// never changes after construction.
        /// </summary>
        internal BrainRenderGeometryShaderGroup[] Shaders;

        /// <summary>
        /// When false, Render returns at once without touching any device state.
        /// </summary>
        internal bool HasDrawable;

        /// <summary>
        /// Identifies this buffer; EmptyPools uses it as the slot in the shared material-group pool
        /// indexer, and Render passes it on to each shader group.
        /// </summary>
        internal int BufferID;
        
        internal VertexDeclaration VertexDeclaration;

        /// <summary>
        /// Used as the vertex stream stride whenever an item's vertex buffer is bound.
        /// </summary>
        internal int VertexSize;

        internal bool AlphablendEnable;
        
        internal BrainGeometryRenderTree(BrainEffect[] shaders , int bufferid)
        {
            this.BufferID = bufferid;
            this.Shaders = new BrainRenderGeometryShaderGroup[shaders.Length];

            for (int i = 0; i < this.Shaders.Length; i++)
            {
                this.Shaders[i] = new BrainRenderGeometryShaderGroup(shaders[i]);                
            }
        }

        /// <summary>
        /// Returns all used BrainGeometryRenderTree to the pool
        /// </summary>
        internal void EmptyPools()
        {
            // Sets this buffer's slot in the static pool indexer back to zero, so pooled material
            // groups are handed out from the start again on the next fill.
            BrainRenderGeometryMaterialGroup.PoolIndexer[this.BufferID] = 0;
            for (int i = 0; i < this.Shaders.Length; i++)
            {
                for (int j = 0; j < this.Shaders[i].Materials.Count; j++)
                {
                    // Both lists are emptied before the material list itself is cleared; otherwise
                    // the groups would keep their old items when they are reused from the pool.
                    this.Shaders[i].Materials[j].Items.Clear();
                    this.Shaders[i].Materials[j].ShadowCasters.Clear();
                }
                this.Shaders[i].Materials.Clear();
            }
        }

        /// <summary>
        /// Draws this buffer
        /// </summary>
        internal void Render()
        {
            // Nothing was filed for this buffer, so the device state below is left as it was.
            if (this.HasDrawable == false)
            {
                return;
            }
            GraphicDevice.Direct3DDevice.VertexDeclaration = this.VertexDeclaration;
            // With alpha blending on, SourceAlpha and InverseSourceAlpha give standard
            // transparency: a source alpha of 0.25 keeps 75 percent of the colour already drawn.
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = this.AlphablendEnable;
            GraphicDevice.Direct3DDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = 128;
            // Stream 0 and the index buffer are unbound so that no buffer from an earlier draw
            // stays bound; each shader group binds its own.
            GraphicDevice.Direct3DDevice.Vertices[0].SetSource(null, 0, 0);
            GraphicDevice.Direct3DDevice.Indices = null;
            for (int i = 0; i < this.Shaders.Length; ++i)
            {
                this.Shaders[i].Render(BufferID, VertexSize);
            }            
        }

        /// <summary>
        /// Only render shadow casters
        /// This method is called inside the shadow rendering pass
        /// </summary>
        /// <param name="shader"></param>
        /// <param name="camera_frustum"></param>
        /// <param name="pass"></param>
        /// <param name="world_matrix_param"></param>
        /// <param name="skin_matrices_param"></param>
        internal void RenderShadowCasters(BrainEffect shader, BrainFrustum camera_frustum, BrainRenderShadowPass pass, EffectParameter world_matrix_param, EffectParameter skin_matrices_param)
        {
            GraphicsDevice device = GraphicDevice.Direct3DDevice;

            for (int group_index = 0; group_index < this.Shaders.Length; group_index++)
            {
                BrainRenderGeometryShaderGroup shader_group = this.Shaders[group_index];

                for (int material_index = 0; material_index < shader_group.Materials.Count; material_index++)
                {
                    BrainRenderGeometryMaterialGroup matrerial_group = shader_group.Materials[material_index];

                    for (int geom_index = 0; geom_index < matrerial_group.ShadowCasters.Count; geom_index++)
                    {
                        BrainRenderGeometryItem instance = matrerial_group.ShadowCasters[geom_index];
                        
                        // Only shadow casters whose bounding box touches the camera frustum are
                        // drawn; a box fully outside it is skipped.
                        if (camera_frustum.Contains(instance.AABB) != ContainmentType.Disjoint)
                        {
                            if (instance.VertexBuffer != null)
                                device.Vertices[0].SetSource(instance.VertexBuffer, 0, VertexSize);
                            else
                                device.Vertices[0].SetSource(null, 0, 0);

                            device.Indices = instance.IndexBuffer;

                            instance.UplodateWorldMatrix(world_matrix_param);

                            // Skin matrices are uploaded only in the skinned-geometry pass; the
                            // other passes upload only the world matrix.
                            if (pass == BrainRenderShadowPass.SkinnedGeometry)
                            {
                                instance.UplodateSkinMatrices(skin_matrices_param);
                            }                            
                            // Pushes the parameters just set for this item to the device before
                            // its draw call, so each item is drawn with its own matrices.
                            shader.CommitChanges();

                            instance.DrawCall.Draw();                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only render shadow receivers
        /// This method is called inside the shadow rendering pass
        /// </summary>
        /// <param name="shader"></param>
        /// <param name="alpha_pass"></param>
        /// <param name="pass"></param>
        /// <param name="diffuse_texture_param"></param>
        /// <param name="world_matrix_param"></param>
        /// <param name="skin_matrices_param"></param>
        internal void RenderShadowReceivers(BrainEffect shader, bool alpha_pass, BrainRenderShadowPass pass, EffectParameter diffuse_texture_param, EffectParameter world_matrix_param, EffectParameter skin_matrices_param)
        {
            // Default diffuse texture; outside the alpha pass it is never changed, so every
            // receiver is drawn with the white texture.
            diffuse_texture_param.SetValue(GraphicDevice.WhiteTexture);

            BrainRenderGeometryShaderGroup shader_group;
            BrainRenderGeometryMaterialGroup matrerial_group;
            BrainRenderGeometryItem instance;
            GraphicsDevice device = GraphicDevice.Direct3DDevice;

            int material_count = 0;
            int item_count = 0;

            for (int group_index = 0; group_index < this.Shaders.Length; group_index++)
            {
                shader_group = this.Shaders[group_index];

                material_count = shader_group.Materials.Count;
                
                for (int material_index = 0; material_index < material_count; material_index++)
                {
                    matrerial_group = shader_group.Materials[material_index];
                    // In the alpha pass each material binds its own diffuse texture, falling back
                    // to white when it has none.
                    if (alpha_pass)
                    {
                        if (matrerial_group.MaterialData.DiffuseTexture != null)
                            diffuse_texture_param.SetValue(matrerial_group.MaterialData.DiffuseTexture);
                        else
                            diffuse_texture_param.SetValue(GraphicDevice.WhiteTexture);
                    }

                    item_count = matrerial_group.Items.Count;
                    for (int geom_index = 0; geom_index < item_count; geom_index++)
                    {
                        instance = matrerial_group.Items[geom_index];

                        // Receivers are taken from the full item list, not the shadow caster list,
                        // and are not tested against any frustum; only the ReceiveShadow flag
                        // filters them.
                        if (instance.ReceiveShadow)
                        {
                            if (instance.VertexBuffer != null)
                                device.Vertices[0].SetSource(instance.VertexBuffer, 0, VertexSize);
                            else
                                device.Vertices[0].SetSource(null, 0, 0);

                            device.Indices = instance.IndexBuffer;
                            instance.UplodateWorldMatrix(world_matrix_param);

                            if (pass == BrainRenderShadowPass.SkinnedGeometry)
                            {
                                instance.UplodateSkinMatrices(skin_matrices_param);
                            }
                            shader.CommitChanges();

                            instance.DrawCall.Draw(); 
                        }
                    }
                }
            }
        }
    }
}
