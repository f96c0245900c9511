using System;
using System.Collections.Generic;
using BrainEngine.BrainGraphics;
using BrainEngine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrainEngine.Tests
{
    public class RenderRuleTests
    {
        /// <summary>
        /// A material with the textures named: n normal, s specular, t terrain layers, tn terrain
        /// layers and normals, blend alpha blending, test alpha testing; null for none.
        /// </summary>
        static BrainMaterial Material(string textures)
        {
            if (textures == null)
                return null;
            BrainMaterial material = new BrainMaterial();
            if (textures == "blend") material.EnableAlphaBlending(Blend.SourceAlpha, Blend.InverseSourceAlpha);
            if (textures == "test") material.EnableAlphaTest(CompareFunction.GreaterEqual, 128);
            if (textures.StartsWith("t") && textures != "test")
            {
                material.TerrainTexturePaths = new string[] { @"Content\Textures\White.tga" };
                if (textures == "tn") material.TerrainNormalPaths = new string[] { @"Content\Textures\White.tga" };
                material.OnDeserialize();
            }
            else if (textures.Contains("n")) material.EnableNormalTexture(GraphicDevice.WhiteTexture);
            if (textures.Contains("s") && textures != "test") material.EnableSpecularTexture(GraphicDevice.WhiteTexture);
            return material;
        }

        /// <summary>
        /// A geom of the kind (3d, skinned or terrain) that the renderer can draw from memory.
        /// </summary>
        static Geom Geom(string kind, string textures)
        {
            Geom geom = kind == "3d" ? new Geom3D() : kind == "skinned" ? (Geom)new Geom3DSkinned() : new GeomTerrain();
            geom.BrainMaterial = Material(textures);
            geom.DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 1, new VertexFormat.Geometry3D[3]);
            return geom;
        }

        [Theory]
        [InlineData("3d", null, 0, true, ShaderQuality.High, ShaderList.Default)]
        [InlineData("3d", "", 1, true, ShaderQuality.High, ShaderList.Default_Highlight)]
        [InlineData("3d", "", 0, false, ShaderQuality.High, ShaderList.Default)]
        [InlineData("3d", "", 0, true, ShaderQuality.Low, ShaderList.Default_A)]
        [InlineData("3d", "n", 0, true, ShaderQuality.Medium, ShaderList.Default_AB)]
        [InlineData("3d", "", 0, true, ShaderQuality.High, ShaderList.Default_Bloom)]
        [InlineData("3d", "n", 0, true, ShaderQuality.High, ShaderList.Default_AB_Normal)]
        [InlineData("3d", "s", 0, true, ShaderQuality.High, ShaderList.Default_AB_Specular)]
        [InlineData("3d", "ns", 0, true, ShaderQuality.High, ShaderList.Default_AB_Normal_Specular)]
        [InlineData("3d", "t", 0, true, ShaderQuality.Low, ShaderList.DefaultTerrain_A)]
        [InlineData("3d", "t", 0, true, ShaderQuality.Medium, ShaderList.DefaultTerrain_AB)]
        [InlineData("3d", "t", 0, true, ShaderQuality.High, ShaderList.DefaultTerrain_AB)]
        [InlineData("3d", "tn", 0, true, ShaderQuality.High, ShaderList.DefaultTerrain_AB_Normal)]
        [InlineData("skinned", "", 3, true, ShaderQuality.High, ShaderList.Skinned_Highlight)]
        [InlineData("skinned", "", 2, true, ShaderQuality.High, ShaderList.Skinned_Hue)]
        [InlineData("skinned", "", 0, false, ShaderQuality.High, ShaderList.DefaultSkinned)]
        [InlineData("skinned", "", 0, true, ShaderQuality.Low, ShaderList.DefaultSkinned_A)]
        [InlineData("skinned", "", 0, true, ShaderQuality.Medium, ShaderList.DefaultSkinned_AB)]
        [InlineData("skinned", "", 0, true, ShaderQuality.High, ShaderList.Skinned_Bloom)]
        [InlineData("skinned", "s", 0, true, ShaderQuality.High, ShaderList.Skinned_Bloom_Specular)]
        [InlineData("terrain", "", 0, true, ShaderQuality.High, ShaderList.SimpleTexturedQuad)]
        public void ShaderFollowsTheGeomItsMaterialAndTheQuality(string kind, string textures, int fx, bool lit, ShaderQuality quality, ShaderList expected)
        {
            using (RenderTests.Started(true))
            {
                BrainRoot.EngineSettings.ShaderQuality = quality;
                Geom geom = Geom(kind, textures);
                geom.GeomFX = (BrainSceneObjectFX)fx;
                geom.LightingMaterial.Lit = lit;

                geom.AssignFrameShader();

                Assert.Equal(expected, geom.FrameShader.ID);
                // the render trees of the geom's kind hold the shader it is given
                if (kind != "terrain")
                    Assert.Contains(geom.FrameShader, kind == "3d" ? GraphicDevice.ShaderManager.GetAll3DShaders() : GraphicDevice.ShaderManager.GetAllSkinnedShaders());
            }
        }

        [Fact]
        public void EffectParametersSortIntoGeometryAndMaterialSemanticsByName()
        {
            string[] names = { "ViewProjectionMatrix", "WorldMatrix", "UVScrolling", "ObjectWorldMatrix", "ViewMatrix",
                "DiffuseTexture", "ParticleFrameBufferTexture", "Light0", "worldmatrix" };
            List<KeyValuePair<string, int>> parameters = new List<KeyValuePair<string, int>>();
            foreach (string name in names) parameters.Add(new KeyValuePair<string, int>(name, 0));
            using (GameRun run = new GameRun())
            {
                run.Add(@"Content\Shaders\SimpleTexturedQuad", EffectWriter.ReaderName,
                    w => EffectWriter.Write(w, parameters, new KeyValuePair<string, int>[] { new KeyValuePair<string, int>("Default", 1) }));
                run.Play(frame => null);

                BrainEffect effect = GraphicDevice.ShaderManager.GetShader(ShaderList.SimpleTexturedQuad);
                Assert.Equal(new BrainEffectSemanticID[] { BrainEffectSemanticID.WorldMatrix, BrainEffectSemanticID.UVScrolling },
                    Array.ConvertAll(effect.GeomSemantics, semantic => semantic.ID));
                Assert.Equal(new int[] { 1, 2 }, Array.ConvertAll(effect.GeomSemantics, semantic => semantic.Index));
                Assert.Equal(new BrainEffectSemanticID[] { BrainEffectSemanticID.DiffuseTexture, BrainEffectSemanticID.ParticleFrameBufferTexture },
                    Array.ConvertAll(effect.MaterialSemantics, semantic => semantic.ID));
                Assert.Equal(new int[] { 5, 6 }, Array.ConvertAll(effect.MaterialSemantics, semantic => semantic.Index));
                Assert.Equal(BrainEffectSemanticID.ViewMatrix, effect.AllSemantics[4].ID);
                Assert.Equal(BrainEffectSemanticID.Unknown, effect.AllSemantics[8].ID);
            }
        }

        /// <summary>
        /// The render trees a frame drew whose lists hold the geom, as the update thread fills them
        /// and Draw draws them: 0 opaque, 1 alpha, 2 special, 3 skinned, 4 skinned alpha.
        /// </summary>
        static List<int> TreesDrawing(Geom geom, bool shadow_casters)
        {
            GraphicDevice.Renderer.PrepareDataForNextFrame();
            GraphicDevice.Renderer.DrawFrame();
            BrainRenderBufferManager buffers = GraphicDevice.Renderer.RenderBuffers;
            BrainGeometryRenderTree[] trees = { buffers.Geometry3D[0], buffers.Geometry3DAlpha[0], buffers.Geometry3DSpecial[0], buffers.GeometrySkinned[0], buffers.GeometrySkinnedAlpha[0] };
            List<int> found = new List<int>();
            for (int i = 0; i < trees.Length; i++)
                foreach (BrainRenderGeometryShaderGroup shader in trees[i].Shaders)
                    foreach (BrainRenderGeometryMaterialGroup group in shader.Materials)
                        if ((shadow_casters ? group.ShadowCasters : group.Items).Contains(geom.RenderItem))
                            found.Add(i);
            return found;
        }

        [Theory]
        [InlineData("3d", "", false, 0)]
        [InlineData("3d", "blend", false, 1)]
        [InlineData("3d", "test", false, 1)]
        [InlineData("3d", "blend", true, 2)]
        [InlineData("skinned", "", false, 3)]
        [InlineData("skinned", "test", false, 4)]
        public void GeomsGoToTheOpaqueAlphaOrSpecialListsByTheirMaterial(string kind, string textures, bool special, int tree)
        {
            using (RenderTests.Started(true))
            {
                Geom geom = Geom(kind, textures);
                geom.SpecialObject = special;
                geom.AssignFrameShader();
                GraphicDevice.Renderer.DataBuffers.Add(geom);

                Assert.Equal(new List<int> { tree }, TreesDrawing(geom, false));

                GraphicDevice.Renderer.DataBuffers.Remove(geom);
                Assert.Empty(TreesDrawing(geom, false));
            }
        }

        [Theory]
        [InlineData(false, false, true, true, false, true, true)]
        [InlineData(false, true, true, true, false, true, false)]
        [InlineData(true, false, true, true, false, false, true)]
        [InlineData(false, false, false, true, false, true, false)]
        [InlineData(true, false, true, false, false, false, false)]
        [InlineData(true, false, true, true, true, false, false)]
        public void ShadowCastersAreTheGeomsInTheLightsViewThatCastWhileShadowsAreOn(bool culled, bool light_culled, bool casts, bool shadows, bool hidden, bool drawn, bool cast)
        {
            using (RenderTests.Started(true))
            {
                Geom geom = Geom("3d", "");
                geom.Culled = culled;
                geom.ShadowCameraCulled = light_culled;
                geom.CastShadow = casts;
                geom.Enabled = !hidden;
                geom.AssignFrameShader();
                GraphicDevice.Renderer.DataBuffers.Add(geom);
                if (!shadows) BrainRoot.EngineSettings.Shadows = ShadowQuality.None;

                Assert.Equal(drawn, TreesDrawing(geom, false).Count == 1);
                Assert.Equal(cast, TreesDrawing(geom, true).Count == 1);
            }
        }
    }
}
