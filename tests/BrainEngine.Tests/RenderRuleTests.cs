/*
 * Tests the rules the renderer applies to geoms built in memory. These rules cover which frame
 * shader a geom gets, how effect parameters split into geometry and material semantics, which
 * render tree holds a geom's render item and when it casts shadows, plus camera distance, camera
 * vectors, billboard clones, normals and tangents. Material and Geom turn short strings into
 * materials and drawable geoms. TreesDrawing runs one prepare-and-draw cycle and reports which
 * trees hold the geom. Most tests start the engine with RenderTests.Started inside a using block,
 * so the device and shaders are set up before the geom is built and the run is disposed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainParticleSpace;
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
            // A null string gives a geom with no material at all; the first shader row expects
            // plain Default for that case.
            if (textures == null)
                return null;
            BrainMaterial material = new BrainMaterial();
            if (textures == "blend") material.EnableAlphaBlending(Blend.SourceAlpha, Blend.InverseSourceAlpha);
            // Alpha testing passes pixels whose alpha is at least 128.
            if (textures == "test") material.EnableAlphaTest(CompareFunction.GreaterEqual, 128);
            // "test" begins with "t" and is ruled out here so that it stays an alpha-test material
            // and does not become a terrain one.
            if (textures.StartsWith("t") && textures != "test")
            {
                material.TerrainTexturePaths = new string[] { @"Content\Textures\White.tga" };
                if (textures == "tn") material.TerrainNormalPaths = new string[] { @"Content\Textures\White.tga" };
                // OnDeserialize runs only after both path arrays are set, so for "tn" it sees the
                // normal paths as well as the layer paths.
                material.OnDeserialize();
            }
            else if (textures.Contains("n")) material.EnableNormalTexture(GraphicDevice.WhiteTexture);
            // "test" contains an "s", so it is excluded here to keep the alpha-test material free
            // of a specular texture.
            if (textures.Contains("s") && textures != "test") material.EnableSpecularTexture(GraphicDevice.WhiteTexture);
            return material;
        }

        /// <summary>
        /// A geom of the kind (3d, skinned or terrain) that the renderer can draw from memory.
        /// </summary>
        static Geom Geom(string kind, string textures)
        {
            // Any kind other than "3d" or "skinned" gives a GeomTerrain. The cast to Geom lets the
            // two arms of the nested conditional share a type.
            Geom geom = kind == "3d" ? new Geom3D() : kind == "skinned" ? (Geom)new Geom3DSkinned() : new GeomTerrain();
            geom.BrainMaterial = Material(textures);
            // One triangle-list primitive over three default vertices gives the renderer a draw
            // call without loading any content.
            geom.DrawCallParams = new DrawCallParams(PrimitiveType.TriangleList, 1, new VertexFormat.Geometry3D[3]);
            return geom;
        }

        /// <summary>
        /// The rows are read against each other. With "n", High gives Default_AB_Normal but Medium
        /// gives only Default_AB, so the normal texture counts only at High. Low gives the _A
        /// variants, an unlit geom falls back to Default or DefaultSkinned, and a terrain-layer
        /// material on a Geom3D gives DefaultTerrain_AB at both Medium and High.
        /// </summary>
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
            // Started(true) passes true for the xbox360 flag.
            using (RenderTests.Started(true))
            {
                // Quality is set before AssignFrameShader, which reads the settings at the moment
                // it chooses.
                BrainRoot.EngineSettings.ShaderQuality = quality;
                Geom geom = Geom(kind, textures);
                // The integer column is cast straight to BrainSceneObjectFX, so each row names the
                // effect by its numeric value.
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
            // Each parameter's index is its position in this list. ObjectWorldMatrix at 3 and the
            // lowercase "worldmatrix" at 8 check that near-misses of WorldMatrix are not taken for
            // it.
            string[] names = { "ViewProjectionMatrix", "WorldMatrix", "UVScrolling", "ObjectWorldMatrix", "ViewMatrix",
                "DiffuseTexture", "ParticleFrameBufferTexture", "Light0", "worldmatrix" };
            List<KeyValuePair<string, int>> parameters = new List<KeyValuePair<string, int>>();
            foreach (string name in names) parameters.Add(new KeyValuePair<string, int>(name, 0));
            using (GameRun run = new GameRun())
            {
                // A generated effect is written at the SimpleTexturedQuad content path with the
                // nine parameters, plus a second list holding one entry named "Default" with the
                // value 1. The shader manager then loads this effect in place of a real one.
                run.Add(@"Content\Shaders\SimpleTexturedQuad", EffectWriter.ReaderName,
                    w => EffectWriter.Write(w, parameters, new KeyValuePair<string, int>[] { new KeyValuePair<string, int>("Default", 1) }));
                // The callback returns null on the first frame, so the run stops once the shaders
                // are loaded.
                run.Play(frame => null);

                BrainEffect effect = GraphicDevice.ShaderManager.GetShader(ShaderList.SimpleTexturedQuad);
                // Only WorldMatrix (1) and UVScrolling (2) count as geometry semantics.
                // ViewProjectionMatrix (0), ObjectWorldMatrix (3), ViewMatrix (4) and Light0 (7)
                // land in neither list.
                Assert.Equal(new BrainEffectSemanticID[] { BrainEffectSemanticID.WorldMatrix, BrainEffectSemanticID.UVScrolling },
                    Array.ConvertAll(effect.GeomSemantics, semantic => semantic.ID));
                Assert.Equal(new int[] { 1, 2 }, Array.ConvertAll(effect.GeomSemantics, semantic => semantic.Index));
                Assert.Equal(new BrainEffectSemanticID[] { BrainEffectSemanticID.DiffuseTexture, BrainEffectSemanticID.ParticleFrameBufferTexture },
                    Array.ConvertAll(effect.MaterialSemantics, semantic => semantic.ID));
                Assert.Equal(new int[] { 5, 6 }, Array.ConvertAll(effect.MaterialSemantics, semantic => semantic.Index));
                Assert.Equal(BrainEffectSemanticID.ViewMatrix, effect.AllSemantics[4].ID);
                // "worldmatrix" at index 8 maps to Unknown, so names are matched with case
                // sensitivity.
                Assert.Equal(BrainEffectSemanticID.Unknown, effect.AllSemantics[8].ID);
            }
        }

        /// <summary>
        /// The render trees a frame drew whose lists hold the geom, as the update thread fills them
        /// and Draw draws them: 0 opaque, 1 alpha, 2 special, 3 skinned, 4 skinned alpha.
        /// </summary>
        static List<int> TreesDrawing(Geom geom, bool shadow_casters)
        {
            // The update side fills the lists first; DrawFrame then draws them, as in a real
            // frame.
            GraphicDevice.Renderer.PrepareDataForNextFrame();
            GraphicDevice.Renderer.DrawFrame();
            BrainRenderBufferManager buffers = GraphicDevice.Renderer.RenderBuffers;
            // The order of this array fixes the tree numbers 0 to 4 that the summary and the test
            // rows use.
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

                // Once the geom is removed from the data buffers, the next prepared frame no
                // longer lists it anywhere.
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
                // Shadows are switched off after the geom is added but before any frame is
                // prepared, so the setting is in force when the casters are gathered.
                if (!shadows) BrainRoot.EngineSettings.Shadows = ShadowQuality.None;

                Assert.Equal(drawn, TreesDrawing(geom, false).Count == 1);
                Assert.Equal(cast, TreesDrawing(geom, true).Count == 1);
            }
        }

        [Fact]
        public void GeomsAndEmittersMeasureTheirDistanceFromTheCameraPosition()
        {
            using (RenderTests.Started())
            {
                // The camera at (3, 4, 0) looks at the origin; everything stands at (3, 4, 5).
                GraphicDevice.UpdateMatrices(Matrix.CreateLookAt(new Vector3(3, 4, 0), Vector3.Zero, Vector3.Up), Matrix.Identity);
                Geom geom = new Geom3D(), skinned = new Geom3DSkinned();
                geom.WorldMatrix = skinned.WorldMatrix = Matrix.CreateTranslation(3, 4, 5);
                BrainParticleEmitter emitter = new BrainParticleEmitter(new BrainSceneObjectParticleEffect());
                emitter.Position = new Vector3(3, 4, 5);
                // The emitter is placed in the Geom array below, so it is measured through the
                // same GetDistanceFromCamera as the geoms; it is played first.
                emitter.Play();

                foreach (Geom placed in new Geom[] { geom, skinned, emitter })
                    Assert.Equal(5, placed.GetDistanceFromCamera(), 4);
            }
        }

        [Fact]
        public void CameraLooksForwardAtItsTargetAndItsFaceViewKeepsUpUp()
        {
            using (RenderTests.Started())
            {
                BrainGraphics.Camera camera = new BrainGraphics.Camera();
                camera.Position = new Vector3(0, 0, 10);
                camera.TargetPoint = Vector3.Zero;
                camera.BuildCamera();
                // The camera sits at z = 10 and its target is the origin, so it looks down -Z,
                // which is Vector3.Forward in XNA.
                Assert.Equal(Vector3.Forward, camera.GetForwardVector());

                camera.BuildFaceView();
                Assert.Equal(Vector3.Forward, camera.GetForwardVector());
                Assert.Equal(Vector3.Up, camera.GetUpVector());
            }
        }

        [Fact]
        public void BillboardCloneIsDrawnWhereItsSourceIs()
        {
            // This test needs no device, so it runs without starting the engine.
            GeomBillboard billboard = new GeomBillboard();
            billboard.WorldMatrix = Matrix.CreateTranslation(1, 2, 3);
            Geom clone = billboard.Clone();
            // FillRenderBuffer is what copies the clone's placement into its render item, so it
            // must run before the world matrix is compared.
            clone.FillRenderBuffer();
            Assert.Equal(billboard.WorldMatrix, clone.RenderItem.WorldMatrix);
        }

        [Fact]
        public void FacesWithoutAreaOrTextureSpanAndUnusedVerticesGiveNoNaN()
        {
            using (RenderTests.Started())
            {
                // A ground triangle textured along +X, then a face from vertex 1 to vertex 3 twice;
                // vertex 4 is in no face.
                VertexFormat.Geometry3D[] vertices = new VertexFormat.Geometry3D[5];
                for (int i = 0; i < 4; i++)
                {
                    // Vertices 0 to 3 are (0,0,0), (1,0,0), (0,0,-1) and (1,0,-1), with texture
                    // coordinates (0,0), (1,0), (0,1) and (1,1). U therefore grows along +X and V
                    // along -Z.
                    vertices[i].Position = new Vector3(i % 2, 0, -(i / 2));
                    vertices[i].TexCoord1 = new Vector2(i % 2, i / 2);
                }
                NormalProcessor.Calculate(ref vertices, new int[] { 0, 1, 2, 1, 3, 3 });
                // Vertex 3 belongs only to the zero-area face 1-3-3, and vertex 4 belongs to no
                // face. Both keep a zero normal rather than NaN.
                Assert.Equal(new Vector3[] { Vector3.Up, Vector3.Up, Vector3.Up, Vector3.Zero, Vector3.Zero }, Array.ConvertAll(vertices, v => v.Normal));

                VertexBuffer buffer = GraphicDevice.CreateVertexBuffer(null, vertices.Length * VertexFormat.Geometry3D.Size, BufferUsage.None, vertices);
                VertexDeclaration declaration = VertexFormat.Geometry3D.VertexDeclaration;
                // The final argument names the vertex stream to work on, here stream 0; the next
                // test passes 1 for a stream-1 declaration.
                TangentCalculator.CalculateTangents(GraphicDevice.CreateIndexBuffer(null, new ushort[] { 0, 1, 2, 1, 3, 3 }), ref buffer, ref declaration, true, true, 0);
                buffer.GetData(vertices);
                // Tangents follow U, giving Right, and binormals follow V, giving Forward (-Z).
                // The degenerate and unused vertices stay at zero.
                Assert.Equal(new Vector3[] { Vector3.Right, Vector3.Right, Vector3.Right, Vector3.Zero, Vector3.Zero }, Array.ConvertAll(vertices, v => v.Tangent));
                Assert.Equal(new Vector3[] { Vector3.Forward, Vector3.Forward, Vector3.Forward, Vector3.Zero, Vector3.Zero }, Array.ConvertAll(vertices, v => v.BiNormal));
            }
        }

        [Fact]
        public void TangentsJoinTheDeclarationOfTheirStreamOnlyWhereMissing()
        {
            using (RenderTests.Started())
            {
                // Stream 1 holds position, normal, texture coordinate and tangent: a ground triangle
                // textured along +X.
                VertexElement[] elements = {
                    new VertexElement(1, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(1, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                    new VertexElement(1, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                    new VertexElement(1, 32, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0) };
                VertexDeclaration declaration = new VertexDeclaration(GraphicDevice.Direct3DDevice, elements);
                // Each vertex takes 11 floats: position 3, normal 3, texture coordinate 2 and a
                // zeroed tangent 3, matching the offsets 0, 12, 24 and 32 bytes. The three
                // vertices are (0,0,0), (1,0,0) and (0,0,-1), with texture coordinates (0,0),
                // (1,0) and (0,1).
                float[] data = { 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0,
                                 1, 0, 0, 0, 1, 0, 1, 0, 0, 0, 0,
                                 0, 0, -1, 0, 1, 0, 0, 1, 0, 0, 0 };
                // The buffer size is in bytes, 4 per float: 33 floats give 132 bytes.
                VertexBuffer buffer = GraphicDevice.CreateVertexBuffer(null, data.Length * 4, BufferUsage.None);
                buffer.SetData(data);

                TangentCalculator.CalculateTangents(GraphicDevice.CreateIndexBuffer(null, new ushort[] { 0, 1, 2 }), ref buffer, ref declaration, true, true, 1);

                // The declaration already had a tangent, so only a binormal is appended; no second
                // tangent is added.
                Assert.Equal(new VertexElementUsage[] { VertexElementUsage.Position, VertexElementUsage.Normal, VertexElementUsage.TextureCoordinate, VertexElementUsage.Tangent, VertexElementUsage.Binormal },
                    Array.ConvertAll(declaration.GetVertexElements(), e => e.VertexElementUsage));
                // Each vertex now takes 14 floats, the original 11 plus a 3-float binormal.
                float[] result = new float[3 * 14];
                buffer.GetData(result);
                // Offset 2 × 14 + 8 is where vertex 2's tangent begins. The six floats that follow
                // are the tangent (1,0,0) and the binormal (0,0,-1).
                Assert.Equal(new float[] { 1, 0, 0, 0, 0, -1 }, new ArraySegment<float>(result, 2 * 14 + 8, 6).ToArray());
            }
        }
    }
}
