/*
 * Owns per-buffer render trees for each geometry category (static, alpha-blended, special,
 * skinned, skinned alpha, billboards, 2D and particles) plus per-frame constants, and drives them
 * through frame setup, the colour passes, the shadow caster and receiver passes, and pool
 * clearing. Render calls read the trees at DrawingBufferIndex, while EmptyPools clears those at
 * UpdatingBufferIndex. A shader group begins its effect and renders each material group once per
 * pass. A material group applies its material state once and then renders each item. Each item
 * binds its own vertex and index buffers, uploads its constants by walking the effect's semantic
 * list, and issues its draw call, twice when improved alpha blending is on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// Mantiene y controla los buffers no administrados para renderizado
    /// </summary>
    internal class BrainRenderBufferManager
    {
        #region Rendering buffers
        /// <summary>
        /// Each category is an array indexed by buffer number. Every array here has one slot, so
        /// UpdatingBufferIndex and DrawingBufferIndex must stay 0, or the lookups below throw
        /// IndexOutOfRangeException.
        /// </summary>
        internal BrainParticleRenderTree[] Particle;
        internal BrainGeometryRenderTree[] Geometry3D;
        internal BrainGeometryRenderTree[] Geometry3DAlpha;
        internal BrainGeometryRenderTree[] Geometry3DSpecial;
        internal BrainGeometryRenderTree[] GeometrySkinned;
        internal BrainGeometryRenderTree[] GeometrySkinnedAlpha;
        internal BrainGeometryRenderTree[] GeometryBillboards;
        internal Brain2DRenderTree[] Geometry2D;

        /// <summary>
        /// Per-frame shader constants, one entry per buffer like the trees; BeginFrame uploads the
        /// entry at DrawingBufferIndex.
        /// </summary>
        internal Rendering.BrainRenderFrameConstants[] FrameConstants;

        #endregion
        /// <summary>
        /// Both indices default to 0. EmptyPools works on the updating slot and every Render method
        /// works on the drawing slot, so the two can point at different slots when more than one
        /// slot exists.
        /// </summary>
        internal int UpdatingBufferIndex;
        internal int DrawingBufferIndex;

        public BrainRenderBufferManager()
        {
            #region Initialize Buffers
            // These array lengths set how many buffers exist. The loops below fill every slot, but
            // Geometry2D and FrameConstants are filled only at index 0, so raising a length also
            // means filling those two for the new slots.
            Particle = new BrainParticleRenderTree[1];
            Geometry3D = new BrainGeometryRenderTree[1];
            Geometry3DAlpha = new BrainGeometryRenderTree[1];
            Geometry3DSpecial = new BrainGeometryRenderTree[1];
            GeometrySkinned = new BrainGeometryRenderTree[1];
            GeometrySkinnedAlpha = new BrainGeometryRenderTree[1];
            GeometryBillboards = new BrainGeometryRenderTree[1];
            FrameConstants = new Rendering.BrainRenderFrameConstants[1];
            Geometry2D = new Brain2DRenderTree[1];
            #endregion

            FrameConstants[0] = new Rendering.BrainRenderFrameConstants();
            // Creamos los arboles de renderizado particulas
            BrainEffect[] particle_shaders = GraphicDevice.ShaderManager.GetAllParticleShaders();
            // Each tree receives the full shader list for its category along with the buffer index
            // it belongs to.
            for (int i = 0; i < Particle.Length; i++)
            {
                Particle[i] = new BrainParticleRenderTree(particle_shaders, i);
            }

            // Creamos los arboles de renderizado 3d
            BrainEffect[] geom3d_shaders = GraphicDevice.ShaderManager.GetAll3DShaders();
            for (int i = 0; i < Geometry3D.Length; i++)
            {
                Geometry3D[i] = new BrainGeometryRenderTree(geom3d_shaders, i);
                // The vertex declaration and stride must match the shaders' input layout. The
                // Geometry3D format is shared by the static, alpha, special and billboard trees,
                // while both skinned trees use the M2 skinned format.
                Geometry3D[i].VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
                Geometry3D[i].VertexSize = VertexFormat.Geometry3D.Size;
                Geometry3D[i].AlphablendEnable = false;
            }

            // Creamos los arboles de renderizado 3d alpha
            BrainEffect[] geom3d_alpha_shaders = GraphicDevice.ShaderManager.GetAll3DShaders();
            for (int i = 0; i < Geometry3DAlpha.Length; i++)
            {
                Geometry3DAlpha[i] = new BrainGeometryRenderTree(geom3d_alpha_shaders, i);
                Geometry3DAlpha[i].VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
                Geometry3DAlpha[i].VertexSize = VertexFormat.Geometry3D.Size;
                Geometry3DAlpha[i].AlphablendEnable = true;
            }

            // Creamos los arboles de renderizado 3d especiales
            BrainEffect[] geom3d_special_shaders = GraphicDevice.ShaderManager.GetAll3DShaders();
            for (int i = 0; i < Geometry3DSpecial.Length; i++)
            {
                // Special trees are built exactly like the alpha trees here (same 3D shaders, same
                // format, blending on) and are drawn by RenderSpecialObjects instead of
                // RenderNormalObjects.
                Geometry3DSpecial[i] = new BrainGeometryRenderTree(geom3d_special_shaders, i);
                Geometry3DSpecial[i].VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
                Geometry3DSpecial[i].VertexSize = VertexFormat.Geometry3D.Size;
                Geometry3DSpecial[i].AlphablendEnable = true;
            }

            // Creamos los arboles de renderizado skinned
            BrainEffect[] skin_alpha_shaders = GraphicDevice.ShaderManager.GetAllSkinnedShaders();
            for (int i = 0; i < GeometrySkinnedAlpha.Length; i++)
            {
                GeometrySkinnedAlpha[i] = new BrainGeometryRenderTree(skin_alpha_shaders, i);
                GeometrySkinnedAlpha[i].VertexDeclaration = VertexFormat.M2SkinnedFormat.VertexDeclaration;
                GeometrySkinnedAlpha[i].VertexSize = VertexFormat.M2SkinnedFormat.Size;
                GeometrySkinnedAlpha[i].AlphablendEnable = true;
            }

            // The opaque skinned trees get their own shader list from a separate
            // GetAllSkinnedShaders call, as every category here does.
            BrainEffect[] skin_shaders = GraphicDevice.ShaderManager.GetAllSkinnedShaders();
            for (int i = 0; i < GeometrySkinned.Length; i++)
            {
                GeometrySkinned[i] = new BrainGeometryRenderTree(skin_shaders, i);
                GeometrySkinned[i].VertexDeclaration = VertexFormat.M2SkinnedFormat.VertexDeclaration;
                GeometrySkinned[i].VertexSize = VertexFormat.M2SkinnedFormat.Size;
                GeometrySkinned[i].AlphablendEnable = false;
            }

            // Creamos los billboards
            BrainEffect[] bill_shaders = GraphicDevice.ShaderManager.GetAllBillboardEffectShaders();
            // Billboards take the billboard effect list but the Geometry3D vertex format, with
            // blending enabled.
            for (int i = 0; i < GeometryBillboards.Length; i++)
            {
                GeometryBillboards[i] = new BrainGeometryRenderTree(bill_shaders, i);
                GeometryBillboards[i].VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
                GeometryBillboards[i].VertexSize = VertexFormat.Geometry3D.Size;
                GeometryBillboards[i].AlphablendEnable = true;
            }

            // Creamos los arboles de renderizado 2d
            Geometry2D[0] = new Brain2DRenderTree(0);
        }

        /// <summary>
        /// Pushes the drawing slot's frame constants to the device; the Render methods below do not
        /// upload them themselves.
        /// </summary>
        public void BeginFrame()
        {
            FrameConstants[DrawingBufferIndex].SetConstants();
        }

        /// <summary>
        /// Opaque trees (static, then skinned) are drawn before the alpha-blended ones, so blended
        /// surfaces land over finished opaque geometry.
        /// </summary>
        public void RenderNormalObjects()
        {
            Geometry3D[DrawingBufferIndex].Render();
            GeometrySkinned[DrawingBufferIndex].Render();
            Geometry3DAlpha[DrawingBufferIndex].Render();
            GeometrySkinnedAlpha[DrawingBufferIndex].Render();
        }

        public void Render2D()
        {
            Geometry2D[DrawingBufferIndex].Render();
        }

        /// <summary>
        /// Draws billboards first and then special 3D geometry, both from the drawing slot and both
        /// built with blending enabled.
        /// </summary>
        public void RenderSpecialObjects()
        {
            GeometryBillboards[DrawingBufferIndex].Render();
            Geometry3DSpecial[DrawingBufferIndex].Render();
        }

        public void RenderParticles()
        {
            Particle[DrawingBufferIndex].Render();
        }

        /// <summary>
        /// Renders shadow casters for one effect in two batches: static geometry with
        /// geometry_technique and the Geometry3D declaration, then skinned geometry with
        /// skin_technique and the skinned declaration. Only pass 0 of each technique is used, and
        /// the frustum is handed to each tree for its own filtering.
        /// </summary>
        public void RenderShadowCasters(
            BrainEffect shader,
            BrainFrustum camera_frustum,
            EffectTechnique geometry_technique,
            EffectTechnique skin_technique,
            EffectParameter world_matrix_param,
            EffectParameter skin_matrices_param)
        {
            // alpha test
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;
            // The blend factors are set to standard source-alpha blending, but blending itself
            // stays disabled, so they only matter if a later caller turns blending on.
            GraphicDevice.Direct3DDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // Alpha testing is left off for casters. The function and reference value are still
            // primed to GreaterEqual 128, the same values RenderShadowReceivers uses.
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;
            GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = 128;

            // The declaration is switched together with the technique because the static and
            // skinned vertex formats differ; skinned items drawn under the Geometry3D declaration
            // would have their vertices misread.
            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
            shader.CurrentTechnique = geometry_technique;
            shader.Begin();
            shader.CurrentTechnique.Passes[0].Begin();
            // Alpha-blended static casters go first and opaque ones second, all inside the same
            // Begin/End of pass 0.
            Geometry3DAlpha[DrawingBufferIndex].RenderShadowCasters(
                shader,
                camera_frustum,
                BrainRenderShadowPass.StandardGeometry,
                world_matrix_param,
                skin_matrices_param);
            Geometry3D[DrawingBufferIndex].RenderShadowCasters(
                shader,
                camera_frustum,
                BrainRenderShadowPass.StandardGeometry,
                world_matrix_param,
                skin_matrices_param);
            shader.CurrentTechnique.Passes[0].End();
            shader.End();

            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.M2SkinnedFormat.VertexDeclaration;
            shader.CurrentTechnique = skin_technique;
            shader.Begin();
            shader.CurrentTechnique.Passes[0].Begin();
            GeometrySkinned[DrawingBufferIndex].RenderShadowCasters(
                shader,
                camera_frustum,
                BrainRenderShadowPass.SkinnedGeometry,
                world_matrix_param,
                skin_matrices_param);
            GeometrySkinnedAlpha[DrawingBufferIndex].RenderShadowCasters(
                shader,
                camera_frustum,
                BrainRenderShadowPass.SkinnedGeometry,
                world_matrix_param,
                skin_matrices_param);
            shader.CurrentTechnique.Passes[0].End();
            shader.End();
        }

        /// <summary>
        /// Draws shadow receivers, static geometry first and then skinned geometry, running every
        /// pass of each technique rather than only pass 0. Alpha test stays on for the whole
        /// method, so only fragments with alpha of at least 128 are kept, and it is switched off at
        /// the end.
        /// </summary>
        public void RenderShadowReceivers(
            BrainEffect shader,
            EffectParameter diffuse_param,
            EffectTechnique geometry_technique,
            EffectTechnique skin_geometry_technique,
            EffectParameter world_matrix_param,
            EffectParameter skin_matrices_param)
        {
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = true;
            GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;
            GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = 128;

            // The diffuse slot is reset to the white texture before each technique starts, and
            // diffuse_param is also passed to every tree call below.
            diffuse_param.SetValue(GraphicDevice.WhiteTexture);
            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
            shader.CurrentTechnique = geometry_technique;
            shader.Begin();
            // Within each pass, the opaque tree is called with false and the alpha tree with true
            // as the second argument.
            for (int i = 0; i < shader.CurrentTechnique.Passes.Count; i++)
            {
                shader.CurrentTechnique.Passes[i].Begin();
                Geometry3D[DrawingBufferIndex].RenderShadowReceivers(
                    shader,
                    false,
                    BrainRenderShadowPass.StandardGeometry,
                    diffuse_param,
                    world_matrix_param,
                    skin_matrices_param);
                Geometry3DAlpha[DrawingBufferIndex].RenderShadowReceivers(
                    shader,
                    true,
                    BrainRenderShadowPass.StandardGeometry,
                    diffuse_param,
                    world_matrix_param,
                    skin_matrices_param);
                shader.CurrentTechnique.Passes[i].End();
            }
            shader.End();

            // skin
            diffuse_param.SetValue(GraphicDevice.WhiteTexture);
            // Repeats the same sequence for skinned receivers, using the skinned vertex
            // declaration and technique.
            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.M2SkinnedFormat.VertexDeclaration;
            shader.CurrentTechnique = skin_geometry_technique;
            shader.Begin();
            for (int i = 0; i < shader.CurrentTechnique.Passes.Count; i++)
            {
                shader.CurrentTechnique.Passes[i].Begin();
                GeometrySkinned[DrawingBufferIndex].RenderShadowReceivers(
                    shader,
                    false,
                    BrainRenderShadowPass.SkinnedGeometry,
                    diffuse_param,
                    world_matrix_param,
                    skin_matrices_param);
                GeometrySkinnedAlpha[DrawingBufferIndex].RenderShadowReceivers(
                    shader,
                    true,
                    BrainRenderShadowPass.SkinnedGeometry,
                    diffuse_param,
                    world_matrix_param,
                    skin_matrices_param);
                shader.CurrentTechnique.Passes[i].End();
            }
            shader.End();

            // remove alpha test
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
        }


        /// <summary>
        /// Clears the pools of every tree at UpdatingBufferIndex, including 2D and particles, and
        /// leaves the drawing slot untouched.
        /// </summary>
        public void EmptyPools()
        {
            Geometry3D[UpdatingBufferIndex].EmptyPools();
            GeometrySkinned[UpdatingBufferIndex].EmptyPools();
            GeometryBillboards[UpdatingBufferIndex].EmptyPools();
            Geometry3DAlpha[UpdatingBufferIndex].EmptyPools();
            GeometrySkinnedAlpha[UpdatingBufferIndex].EmptyPools();
            Geometry3DSpecial[UpdatingBufferIndex].EmptyPools();
            Geometry2D[UpdatingBufferIndex].EmptyPools();
            Particle[UpdatingBufferIndex].EmptyPools();
        }
    }

    /// <summary>
    /// Esta clase se encarga del dibujado de objetos 3d usando efectos que comparten el formato de vertices Geometry3DFormat.
    /// Al llamar al metodo Render, cada item se envia a la card grafica en un orden optimo para reducir los cambios de pixel shaders
    /// </summary>
    public class BrainRenderGeometryItem
    {
        /// <summary>
        /// These per-item values are read by SetConstants, and each is uploaded only when the bound
        /// effect lists the matching semantic.
        /// </summary>
        public Matrix WorldMatrix;
        /// <summary>
        /// When true, Render draws the item twice with alpha testing on, once for each culling
        /// direction.
        /// </summary>
        public bool ImprovedAlphaBlending;
        internal Vector4 Color;
        internal BoundingBox AABB;
        internal bool ReceiveShadow;
        internal Vector4 HighlightColorAlpha;
        internal Vector4 HueColor;
        internal DrawCallParams DrawCall;
        internal VertexBuffer VertexBuffer;
        internal IndexBuffer IndexBuffer;

        /// <summary>
        /// Allocated only when the item is created with requires_skin_matrices. Otherwise it stays
        /// null, and SkinMatricesUsed must stay 0 because uploads index into it.
        /// </summary>
        internal Matrix[] constSkinMatrices; // 74 is the max amount of matrices in Xbox
        /// <summary>
        /// Counts the leading entries of constSkinMatrices that get uploaded. It must not exceed
        /// 74, the last index of the premade array table.
        /// </summary>
        internal int SkinMatricesUsed;

        /// <summary>
        /// The light arrays hold MaxLights entries each and are uploaded whole, however many lights
        /// are actually filled in.
        /// </summary>
        internal Vector3[] constLightPositionArray = new Vector3[EngineSettings.MaxLights];
        internal Vector4[] constLightColorArray = new Vector4[EngineSettings.MaxLights];
        internal Vector2[] constLightRangeArray = new Vector2[EngineSettings.MaxLights];
        internal int[] constLightIndexer = new int[EngineSettings.MaxLights];

        #region Precached shader constants
        /// <summary>
        /// Shared table of reusable upload arrays indexed by matrix count, where entry n holds 3n
        /// Vector4s. CreateOptimizations must run before any skinned upload, or the lookup throws
        /// on a null table.
        /// </summary>
        private static optSkinMatrixContainer[] optPremadeMatrixArrays;
        internal static void CreateOptimizations()
        {
            // The 75 entries cover counts 0 to 74; for example, entry 2 holds 6 Vector4s, three
            // per matrix.
            optPremadeMatrixArrays = new optSkinMatrixContainer[75];
            for (int i = 0; i < optPremadeMatrixArrays.Length; i++)
                optPremadeMatrixArrays[i].VectorMatrix = new Vector4[i * 3];
        }

        private struct optSkinMatrixContainer
        {
            public Vector4[] VectorMatrix;
        }
        #endregion

        internal BrainRenderGeometryItem(bool requires_skin_matrices)
        {
            if (requires_skin_matrices)
                constSkinMatrices = new Matrix[EngineSettings.MaxSkinMatrices];
        }

        internal void UplodateWorldMatrix(EffectParameter parameter)
        {
            parameter.SetValue(WorldMatrix);
        }

        /// <summary>
        /// Packs each skin matrix into three Vector4s and uploads them as one array. Each Vector4
        /// is one column of the XNA matrix (the first is M11, M21, M31, M41), so the fourth column
        /// (M14, M24, M34, M44) is not sent. With SkinMatricesUsed = 2, indices 0 to 5 of the
        /// six-element entry 2 are filled and uploaded.
        /// </summary>
        internal void UplodateSkinMatrices(EffectParameter parameter)
        {
            if (SkinMatricesUsed > 0)
            {
                // This array is shared by every item with the same matrix count and is overwritten
                // on each call, so its contents are only valid until the next upload of that size.
                Vector4[] vf = optPremadeMatrixArrays[SkinMatricesUsed].VectorMatrix;
                for (int j = 0; j < SkinMatricesUsed; j++)
                {
                    vf[(j * 3)] = new Vector4(constSkinMatrices[j].M11, constSkinMatrices[j].M21, constSkinMatrices[j].M31, constSkinMatrices[j].M41);
                    vf[(j * 3) + 1] = new Vector4(constSkinMatrices[j].M12, constSkinMatrices[j].M22, constSkinMatrices[j].M32, constSkinMatrices[j].M42);
                    vf[(j * 3) + 2] = new Vector4(constSkinMatrices[j].M13, constSkinMatrices[j].M23, constSkinMatrices[j].M33, constSkinMatrices[j].M43);
                }

                parameter.SetValue(vf);
            }
        }

        /// <summary>
        /// Walks the effect's geometry semantic list, where each entry names a value kind and the
        /// parameter index to write. IDs not handled by the switch are skipped, so only parameters
        /// the effect actually declares get set.
        /// </summary>
        internal void SetConstants(BrainEffect effect)
        {
            BrainEffectSemantic[] semantics = effect.GeomSemantics;
            EffectParameterCollection parameters = effect.Parameters;

            for (int i = 0; i < semantics.Length; i++)
            {
                switch (semantics[i].ID)
                {
                    case BrainEffectSemanticID.GeomColor:
                        parameters[semantics[i].Index].SetValue(Color);
                        break;
                    case BrainEffectSemanticID.HighlightColorAlpha:
                        parameters[semantics[i].Index].SetValue(HighlightColorAlpha);
                        break;
                    case BrainEffectSemanticID.HueColor:
                        parameters[semantics[i].Index].SetValue(HueColor);
                        break;
                    case BrainEffectSemanticID.WorldMatrix:
                        UplodateWorldMatrix(parameters[semantics[i].Index]);
                        break;
                    case BrainEffectSemanticID.OmniLightPositionSingle:
                        parameters[semantics[i].Index].SetValue(constLightPositionArray);
                        break;
                    case BrainEffectSemanticID.OmniLightColorSingle:
                        parameters[semantics[i].Index].SetValue(constLightColorArray);
                        break;
                    case BrainEffectSemanticID.OmniLightRangeSingle:
                        parameters[semantics[i].Index].SetValue(constLightRangeArray);
                        break;
                    case BrainEffectSemanticID.POLightIndexer:
                        parameters[semantics[i].Index].SetValue(constLightIndexer);
                        break;
                    // Skin matrices are skipped when the count is 0, so the parameter keeps
                    // whatever value it held before.
                    case BrainEffectSemanticID.skinnedMatricesVS20:
                        if (SkinMatricesUsed > 0)
                        {
                            UplodateSkinMatrices(parameters[semantics[i].Index]);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Binds the item's buffers, uploads its constants, commits them and issues the draw, using
        /// vertex_size as the stream stride.
        /// </summary>
        internal void Render(BrainEffect effect, BrainRenderMaterialStates material, int buffer_index, int vertex_size)
        {
            // Stream 0 gets the item's vertex buffer with the given stride, or is unbound when the
            // item has no vertex buffer.
            if (VertexBuffer != null)
                GraphicDevice.Direct3DDevice.Vertices[0].SetSource(VertexBuffer, 0, vertex_size);
            else
                GraphicDevice.Direct3DDevice.Vertices[0].SetSource(null, 0, 0);

            GraphicDevice.Direct3DDevice.Indices = IndexBuffer;

            // The effect is already inside a pass at this point, so CommitChanges is needed after
            // SetConstants to push the new values to the device before the draw.
            SetConstants(effect);
            effect.CommitChanges();

            if (!ImprovedAlphaBlending)
            {
                DrawCall.Draw();
            }
            else
            {
                // The three alpha-test states are saved first and restored after both draws, so
                // the caller's alpha-test setup survives.
                bool AlphaTestEnable = GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable;
                CompareFunction AlphaFunction = GraphicDevice.Direct3DDevice.RenderState.AlphaFunction;
                int ReferenceAlpha = GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha;

                GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = true;
                GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;
                GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = 128;

                // Counterclockwise faces are culled for the first draw and clockwise faces for the
                // second, so each face set is drawn separately in a fixed order. CullMode is not
                // restored and stays CullClockwiseFace afterwards.
                GraphicDevice.Direct3DDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                DrawCall.Draw();

                GraphicDevice.Direct3DDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                DrawCall.Draw();

                GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = AlphaTestEnable;
                GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = AlphaFunction;
                GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = ReferenceAlpha;
            }

        }
    }

    /// <summary>
    /// Esta clase se encarga del dibujado de objetos 3d usando efectos que comparten el formato de vertices Geometry3DFormat.
    /// Al llamar al metodo Render, cada item se envia a la card grafica en un orden optimo para reducir los cambios de pixel shaders
    /// </summary>
    internal class BrainRenderGeometryMaterialGroup
    {
        /// <summary>
        /// Material state that Render applies once, before any of the group's items are drawn.
        /// </summary>
        internal BrainRenderMaterialStates MaterialData;
        internal List<BrainRenderGeometryItem> Items;
        internal List<BrainRenderGeometryItem> ShadowCasters;
        /// <summary>
        /// Render returns immediately unless this flag is true and Items is non-empty.
        /// </summary>
        internal bool HasDrawable;

        internal BrainRenderGeometryMaterialGroup()
        {
            MaterialData = new BrainRenderMaterialStates();
            Items = new List<BrainRenderGeometryItem>(600);
            ShadowCasters = new List<BrainRenderGeometryItem>(900);
        }

        /// <summary>
        /// Creamos los elementos que mantenemos por framework
        /// </summary>
        internal static List<BrainRenderGeometryMaterialGroup>[] Pool =
            new List<BrainRenderGeometryMaterialGroup>[1]
                     {
                         new List<BrainRenderGeometryMaterialGroup>(500)
                     };

        /// <summary>
        /// Next unused position in each buffer's pool; there is one slot per buffer, matching the
        /// single-slot Pool array.
        /// </summary>
        internal static int[] PoolIndexer = new int[1];

        /// <summary>
        /// Hands out the next group from the buffer's pool and grows the pool when every existing
        /// group is taken. Example: with 3 groups pooled and PoolIndexer at 3, a fourth group is
        /// added and returned, and the indexer becomes 4. Reused groups come back with their lists
        /// and flags as they were left, since this method clears nothing.
        /// </summary>
        public static BrainRenderGeometryMaterialGroup GetPoolItem(int bufferid)
        {
            if (PoolIndexer[bufferid] < Pool[bufferid].Count)
                return Pool[bufferid][PoolIndexer[bufferid]++];
            Pool[bufferid].Add(new BrainRenderGeometryMaterialGroup());
            return Pool[bufferid][PoolIndexer[bufferid]++];
        }

        /// <summary>
        /// Sets the material's constants and states once, then renders each item with the given
        /// shader and stride.
        /// </summary>
        internal void Render(int bufferid, BrainEffect Shader, int vertex_size)
        {
            if (!HasDrawable)
                return;

            if (Items.Count == 0)
                return;

            MaterialData.SetConstants(Shader);
            MaterialData.SetStates(true, true, true, true);

            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Render(Shader, MaterialData, bufferid, vertex_size);
            }
            return;
        }
    }

    /// <summary>
    /// Esta clase se encarga del dibujado de objetos 3d usando Effects que comparten el formato de vertices
    /// Al llamar al metodo Render, cada item se envia a la card grafica en un orden optimo para reducir los cambios de pixel shaders
    /// </summary>
    internal class BrainRenderGeometryShaderGroup
    {
        /// <summary>
        /// Effect whose current technique is run for every material group in Materials.
        /// </summary>
        internal BrainEffect Shader;
        internal List<BrainRenderGeometryMaterialGroup> Materials;
        internal bool HasDrawable;

        internal BrainRenderGeometryShaderGroup(BrainEffect shader)
        {
            Shader = shader;
            Materials = new List<BrainRenderGeometryMaterialGroup>(200);
        }

        /// <summary>
        /// Runs every pass of the shader's current technique and renders all material groups inside
        /// each pass, so a two-pass technique draws every item twice. Nothing is begun on the
        /// effect when HasDrawable is false or there are no materials.
        /// </summary>
        internal void Render(int bufferid, int vertex_size )
        {
            if (!HasDrawable)
                return;

            if (Materials.Count == 0)
                return;

            Shader.Begin();
            for (int i = 0; i < Shader.CurrentTechnique.Passes.Count; i++)
            {
                Shader.CurrentTechnique.Passes[i].Begin();
                for (int m = 0; m < Materials.Count; m++)
                {
                    Materials[m].Render(bufferid, Shader, vertex_size);
                }
                Shader.CurrentTechnique.Passes[i].End();
            }
            Shader.End();
        }
    }
}
