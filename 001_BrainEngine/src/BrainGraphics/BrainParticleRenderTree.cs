/*
 * Draws the frame's particle batches through a three-level tree. The tree holds one item list per
 * shader, and each list holds pooled per-batch records. Each record sets its material states,
 * material textures and particle constants, then draws its triangles from a shared user-memory
 * vertex array. Records come from a static pool for each buffer id through GetPoolItem, and all of
 * them go back at once when EmptyPools rewinds the pool counter and clears the lists. The order
 * the code needs is EmptyPools, then filling items, DrawItemCount and the HasDrawable flags, then
 * Render; nothing is drawn unless both the tree and a list are flagged drawable.
 */
using System;
using System.Collections.Generic;
using BrainEngine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// A copy of one material's textures and its blend, alpha test and depth states; only
    /// references are copied, so the terrain texture arrays are shared with the material.
    /// </summary>
    struct BrainRenderMaterialStates
    {
        internal Texture2D[] TerrainTextures;
        internal Texture2D[] TerrainNormals;
        internal Texture2D TerrainAlphaTexture;
        internal Texture2D SpecularTexture;
        internal Texture2D NormalTexture;
        internal Texture2D DiffuseTexture;

        internal bool AlphaBlending;
        internal Blend SourceBlending;
        internal Blend DestinationBlending;
        internal CompareFunction AlphaTestCompare;
        internal int AlphaTestRef;
        internal bool AlphaTest;
        internal bool NoZWrite;
        internal bool NoZBuffer;


        /// <summary>
        /// Copies every texture and state field from the material, overwriting whatever a pooled
        /// item held before.
        /// </summary>
        public void FillFromMaterial(BrainMaterial material)
        {
            DiffuseTexture = material.DiffuseTexture;
            NormalTexture = material.NormalTexture;
            SpecularTexture = material.SpecularTexture;
            TerrainAlphaTexture = material.TerrainAlphaTexture;
            TerrainNormals = material.TerrainNormals;
            TerrainTextures = material.TerrainTextures;

            SourceBlending = material.SourceBlending;
            DestinationBlending = material.DestinationBlending;
            AlphaBlending = material.AlphaBlending;
            AlphaTest = material.AlphaTest;
            AlphaTestRef = material.AlphaTestRef;
            AlphaTestCompare = material.AlphaTestCompare;
            NoZBuffer = material.NoZBuffer;
            NoZWrite = material.NoZWrite;
        }


        /// <summary>
        /// Writes the copied states straight to the device, where they stay in force for every
        /// later draw until something sets them again.
        /// </summary>
        public void SetStates(bool allow_alphablend, bool allow_alphatest, bool allow_zwrite, bool allow_zbuffer)
        {
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = AlphaBlending;
            GraphicDevice.Direct3DDevice.RenderState.SourceBlend = SourceBlending;
            GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = DestinationBlending;

            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = AlphaTest;
            GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = AlphaTestCompare;
            GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = AlphaTestRef;

            // The flags are negative, so their default of false leaves depth writing and depth
            // testing on.
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = !NoZWrite;
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable = !NoZBuffer;


        }

        /// <summary>
        /// Walks only the material semantics the effect declares and binds each one to the
        /// parameter at its stored index; semantics with no case here are skipped.
        /// </summary>
        public void SetConstants(BrainEffect effect)
        {
            for (int i = 0; i < effect.MaterialSemantics.Length; i++)
            {
                switch (effect.MaterialSemantics[i].ID)
                {
                    

                    case BrainEffectSemanticID.DiffuseTexture: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(DiffuseTexture); break;

                    // Reached only when the effect uses terrain textures; TerrainTextures must
                    // then be non-null and hold entries 0 to 3, and the same holds for
                    // TerrainNormals below.
                    case BrainEffectSemanticID.TerrainDiffuseTexture0: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainTextures[0]); break;
                    case BrainEffectSemanticID.TerrainDiffuseTexture1: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainTextures[1]); break;
                    case BrainEffectSemanticID.TerrainDiffuseTexture2: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainTextures[2]); break;
                    case BrainEffectSemanticID.TerrainDiffuseTexture3: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainTextures[3]); break;

                    case BrainEffectSemanticID.TerrainNormalTexture0: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainNormals[0]); break;
                    case BrainEffectSemanticID.TerrainNormalTexture1: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainNormals[1]); break;
                    case BrainEffectSemanticID.TerrainNormalTexture2: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainNormals[2]); break;
                    case BrainEffectSemanticID.TerrainNormalTexture3: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainNormals[3]); break;

                    case BrainEffectSemanticID.TerrainDiffuseAlphaLayer: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(TerrainAlphaTexture); break;
                    case BrainEffectSemanticID.SpecularTexture: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(SpecularTexture); break;
                    case BrainEffectSemanticID.NormalTexture: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(NormalTexture); break;

                    // The particle frame buffer comes from the renderer rather than the material,
                    // so every item binds the same texture.
                    case BrainEffectSemanticID.ParticleFrameBufferTexture: effect.Parameters[effect.MaterialSemantics[i].Index].SetValue(GraphicDevice.Renderer.ParticleFramebufferTexture); break;
                }
            }
        }
    }

    /// <summary>
    /// The data for one particle draw: material states, camera and alignment constants, and a range
    /// of the shared particle vertex array.
    /// </summary>
    class BrainParticleRawRenderData
    {
        /// <summary>
        /// A struct field, so calling FillFromMaterial on it fills this item's own copy in place;
        /// calling it on a local copy would leave the item unchanged.
        /// </summary>
        internal BrainRenderMaterialStates MaterialData;

        internal Vector3 CameraUpVector;
        internal Vector3 CameraRightVector;
        internal float Intensity;
        internal Vector2 UVscroll;
        internal BrainParticleSpace.ScreenAlignmentType ScreenAlignmentType;
        internal Matrix WorldMatrix;

        internal int TriangleCount;
        internal int VertexBufferIndex;
        internal int VertexCount;
        internal int IndexBufferIndex;

        internal bool EmitterAligned;

        /// <summary>
        /// One list of reusable items per buffer id. There is a single list, so buffer id 0 is the
        /// only valid one. The capacity of 100 only preallocates space, and the list starts empty.
        /// </summary>
        internal static List<BrainParticleRawRenderData>[] Pool = new List<BrainParticleRawRenderData>[]{new List<BrainParticleRawRenderData>(100)};
        /// <summary>
        /// For each buffer id, the index of the next free item, which is also how many items have
        /// been handed out since the last EmptyPools.
        /// </summary>
        internal static int[] PoolIndexer = new int[1];

        internal BrainParticleRawRenderData()
        {
            
        }


        /// <summary>
        /// Hands out the next pooled item and grows the list by one when every item is in use.
        /// Example: with Count 3 and PoolIndexer 3, a new item is added and returned as item 3, and
        /// PoolIndexer becomes 4. After EmptyPools sets it back to 0, the same four items are
        /// handed out again with their old field values, so callers must set every field they rely
        /// on.
        /// </summary>
        public static BrainParticleRawRenderData GetPoolItem(int bufferid)
        {
            if (PoolIndexer[bufferid] >= Pool[bufferid].Count)
                Pool[bufferid].Add(new BrainParticleRawRenderData());
            return Pool[bufferid][PoolIndexer[bufferid]++];
        }

        /// <summary>
        /// Binds the per-draw geometry constants the effect declares. GeomColor is skipped on
        /// purpose, and any semantic with no case is left as it is.
        /// </summary>
        protected void SetConstants(BrainEffect effect)
        {
            BrainEffectSemantic[] semantics = effect.GeomSemantics;
            
           for (int i = 0; i < semantics.Length; i++)
           {
                switch (semantics[i].ID)
                {
                    case BrainEffectSemanticID.GeomColor:
                        continue;

                    // Plane alignments use fixed axes. For example, XPlane uses up (0,1,0) and
                    // right (0,0,1), so quads lie in the YZ plane; YPlane quads lie in the XZ
                    // plane and ZPlane quads in the XY plane. XZPlane keeps the world up axis
                    // but takes the camera's right vector.
                    case BrainEffectSemanticID.ViewVectorUp:
                        // An alignment with no case here sets nothing, so the parameter keeps
                        // whatever value it last had.
                        switch (ScreenAlignmentType)
                        {
                            case BrainParticleSpace.ScreenAlignmentType.View:
                                effect.Parameters[semantics[i].Index].SetValue(CameraUpVector); 
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.XPlane:
                                effect.Parameters[semantics[i].Index].SetValue(Vector3.Up);
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.YPlane:
                                effect.Parameters[semantics[i].Index].SetValue(Vector3.Forward);
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.ZPlane:
                                effect.Parameters[semantics[i].Index].SetValue(Vector3.Right);
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.XZPlane:
                                effect.Parameters[semantics[i].Index].SetValue(Vector3.Up);
                                break;
                        }
                        break;
                    case BrainEffectSemanticID.ViewVectorRight:
                        switch (ScreenAlignmentType)
                        {
                            case BrainParticleSpace.ScreenAlignmentType.View:
                                effect.Parameters[semantics[i].Index].SetValue(CameraRightVector);
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.XPlane:
                                effect.Parameters[semantics[i].Index].SetValue(new Vector3(0,0,1));
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.YPlane:
                                effect.Parameters[semantics[i].Index].SetValue(new Vector3(1,0,0));
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.ZPlane:
                                effect.Parameters[semantics[i].Index].SetValue(new Vector3(0,1,0));
                                break;
                            case BrainParticleSpace.ScreenAlignmentType.XZPlane:
                                effect.Parameters[semantics[i].Index].SetValue(CameraRightVector);
                                break;
                        }
                        break;

                    // True only for View alignment; every plane alignment gets false.
                    case BrainEffectSemanticID.ScreenAlignedParticles:
                        if (ScreenAlignmentType == BrainParticleSpace.ScreenAlignmentType.View)
                            effect.Parameters[semantics[i].Index].SetValue(true);
                        else
                            effect.Parameters[semantics[i].Index].SetValue(false);
                        break;

                    // Without emitter alignment the identity matrix is sent, so vertex positions
                    // reach the shader without the emitter's transform.
                    case BrainEffectSemanticID.WorldMatrix:
                        if (EmitterAligned == true)
                            effect.Parameters[semantics[i].Index].SetValue(WorldMatrix);
                        else
                            effect.Parameters[semantics[i].Index].SetValue(Matrix.Identity);
                        break;

                    case BrainEffectSemanticID.Intensity:
                        effect.Parameters[semantics[i].Index].SetValue(Intensity);
                        break;

                    case BrainEffectSemanticID.UVScrolling:
                        effect.Parameters[semantics[i].Index].SetValue(UVscroll);
                        break;

                }
            }   
        }


        /// <summary>
        /// Skips empty batches, then sets the material states, the material constants and the
        /// geometry constants before drawing.
        /// </summary>
        internal void Render(BrainEffect effect, int buffer_index)
        {
            if (TriangleCount == 0)
                return;
            MaterialData.SetStates(true, false, false, false);
            MaterialData.SetConstants(effect);
            SetConstants(effect);
            // Parameters changed inside an active pass reach the device only through
            // CommitChanges; without it this draw could use the previous item's values.
            effect.CommitChanges();

            // Draws a triangle list from the shared user-memory array, not a bound vertex buffer.
            // For example, VertexBufferIndex 60 with TriangleCount 20 reads vertices 60 to 119.
            GraphicDevice.Direct3DDevice.DrawUserPrimitives<VertexFormat.BrainParticleVertex>(PrimitiveType.TriangleList, BrainParticleDataTree.TemporaryParticleVertexBuffer0, VertexBufferIndex, TriangleCount);


        }

    }

    /// <summary>
    /// The items of one shader. Only the first DrawItemCount entries of Items are drawn, so
    /// DrawItemCount must not exceed Items.Count.
    /// </summary>
    class BrainParticleRenderItemList
    {
        internal BrainEffect Shader;
        internal List<BrainParticleRawRenderData> Items;
        internal int DrawItemCount;
        internal bool HasDrawable = false;

        internal BrainParticleRenderItemList(BrainEffect shader)
        {
            Shader = shader;
            Items = new List<BrainParticleRawRenderData>(100);
        }

        /// <summary>
        /// Each item is drawn once in every pass of the current technique; for example, two passes
        /// over five items make ten draws.
        /// </summary>
        internal void Render(int bufferid)
        {
            if (!HasDrawable)
                return;

            Shader.Begin();
            for (int i = 0; i < Shader.CurrentTechnique.Passes.Count; i++)
            {
                Shader.CurrentTechnique.Passes[i].Begin();
                for (int k = 0; k < DrawItemCount; k++)
                {
                    Items[k].Render(Shader, bufferid);
                }
                Shader.CurrentTechnique.Passes[i].End();
            }
            Shader.End();
        }

    }

    /// <summary>
    /// One item list per shader, kept in the order of the shaders array, which is also the order
    /// they draw in; BufferID picks the pool their items come from.
    /// </summary>
    class BrainParticleRenderTree
    {
        internal BrainParticleRenderItemList[] Shaders;
        internal bool HasDrawable = false;
        internal int BufferID;

        internal BrainParticleRenderTree(BrainEffect[] shaders, int bufferid)
        {
            Shaders = new BrainParticleRenderItemList[shaders.Length];
            for (int i = 0; i < Shaders.Length; i++)
            {
                Shaders[i] = new BrainParticleRenderItemList(shaders[i]);
            }
            BufferID = bufferid;

        }

        /// <summary>
        /// Rewinds this buffer's pool and empties every list; List.Clear keeps each list's
        /// capacity. DrawItemCount and both HasDrawable flags are left unchanged.
        /// </summary>
        internal void EmptyPools()
        {
            BrainParticleRawRenderData.PoolIndexer[BufferID] = 0;
            for (int i = 0; i < Shaders.Length; i++)
            {
                Shaders[i].Items.Clear();
            }
        }

        internal void Render()
        {
            if (!HasDrawable)
                return;

            // All particles in the tree share this vertex declaration.
            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.BrainParticleVertex.VertexDeclaration;

            // Sets standard alpha blending with alpha test and depth writing off; each item's
            // SetStates then writes these same states again from its own material before it draws.
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = true;
            GraphicDevice.Direct3DDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = 128;
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = false;

            // No vertex or index buffer stays bound, since the items draw from user memory.
            GraphicDevice.Direct3DDevice.Vertices[0].SetSource(null, 0, 0);
            GraphicDevice.Direct3DDevice.Indices = null;

            for (int i = 0; i < Shaders.Length; i++)
            {
                Shaders[i].Render(BufferID);
            }

            // Turns depth writing back on and blending off for whatever renders next, whatever
            // states the items left set.
            GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;


        }
    }


}
