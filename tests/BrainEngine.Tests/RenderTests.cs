/*
 * Runs the game through GameRun, over a generated one-triangle map or with no map, then inspects
 * the engine state the run leaves behind. The areas checked are render trees, shader parameters,
 * shadow splits, bloom, fog of war, device changes, motion blur, render targets, the lighting
 * cache, generated geometry, sampling offsets and texture animations. Map writes the start map's
 * content for the scene reader; PlayMap plays it for two frames, and Started plays one frame with
 * no map. Each frame callback gets the frame number; the tests return "" to run another frame and
 * null to stop. Hooks such as SpriteBatch.SpriteDrawn and GraphicsDevice.Cleared are static, so
 * every test that sets one resets it in a finally block.
 */
using System;
using System.Collections.Generic;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainGraphics.HDR;
using BrainEngine.BrainGraphics.Shadows;
using Masters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BrainEngine.Tests
{
    public class RenderTests
    {
        /// <summary>
        /// The start map: one group holding a triangle's geometry data, material "m" (black) and one
        /// model at the origin whose geom draws the triangle and casts and receives shadows.
        /// </summary>
        internal static void Map(ContentWriter w)
        {
            // Values are written in the exact order the scene reader takes them, so adding or
            // dropping a single write shifts every field after it.
            w.Write(1);
            w.Write(false);
            w.Write(1);
            // The index list of three entries: 0, 1 and 2, one triangle.
            w.Write(3); w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)2);
            w.Write(3);
            // The triangle's vertices are (0,0,0), (2,0,0) and (0,2,0). After each 12-byte
            // position, the rest of the vertex is written as zero bytes up to
            // VertexFormat.Geometry3D.Size.
            for (int v = 0; v < 3; v++) { w.Write(new Vector3(v == 1 ? 2 : 0, v == 2 ? 2 : 0, 0)); w.Write(new byte[VertexFormat.Geometry3D.Size - 12]); }
            w.Write(1);
            // Material "m", whose diffuse texture is the black texture; the geom below refers to
            // it by this name.
            w.Write("TOKEN_NAME_BEGIN"); w.Write("m"); w.Write("TOKEN_DIFFUSE_TEXTURE_BEGIN"); w.Write(@"Content\Textures\black.tga"); w.Write("TOKEN_BRAINMATERIAL_END");
            w.Write(1);
            w.Write("TOKEN_BRAINSCENEOBJECTMODEL_BEGIN");
            // The scene object's two shadow flags, set to cast and receive as the summary says.
            w.Write("TOKEN_BRAINSCENEOBJECT_BEGIN"); w.Write("TOKEN_SHADOW_BEGIN"); w.Write(true); w.Write(true); w.Write("TOKEN_BRAINSCENEOBJECT_END");
            // The model's box runs from the origin to (2,2,0), which bounds the triangle above.
            w.Write("TOKEN_GEOMETRYINFO_BEGIN"); w.Write("TOKEN_AABB_BEGIN"); w.Write(new Vector3(2, 2, 0)); w.Write(Vector3.Zero); w.Write("TOKEN_GEOMETRYINFO_END");
            w.Write("TOKEN_GEOM_LIST_BEGIN"); w.Write(1); w.Write("TOKEN_GEOM3D_BEGIN"); w.Write("TOKEN_GEOM_BEGIN");
            w.Write("TOKEN_SHADOW_PARAMS_BEGIN"); w.Write(true); w.Write(true);
            w.Write("TOKEN_DRAWCALL_BEGIN");
            // The draw call's numbers include the Indexed draw type and the TriangleList primitive
            // type.
            foreach (int n in new int[] { 0, 3, (int)GeomDrawType.Indexed, 0, 1, (int)PrimitiveType.TriangleList, 0, 3 }) w.Write(n);
            w.Write("TOKEN_MATERIALREF_BEGIN"); w.Write("m"); w.Write("TOKEN_GEOM_END"); w.Write("TOKEN_GEOM3D_END");
            // Index 0 points the model at the group's only geometry data.
            w.Write("TOKEN_GEOMETRYDATAINDEX_BEGIN"); w.Write(0);
            // The model's world matrix is the identity, which puts it at the origin.
            w.Write("TOKEN_BRAINSCENEOBJECTMODEL_END"); w.Write(Matrix.Identity);
        }

        /// <summary>
        /// A GameRun whose first frame starts with no button held, whatever input the last run left.
        /// </summary>
        /// <summary>
        /// Runs the game over the map for two frames; the engine's state stays for the test to look at.
        /// </summary>
        static GameRun PlayMap(bool xbox360 = true)
        {
            GameRun run = new GameRun();
            run.Add(@"Content\Maps\start", "BrainEngine.ContentReaders.SceneReader", Map);
            // Returns "" while the frame number is below 2, then null ends the run, leaving the
            // map loaded and drawn.
            run.Play(frame => frame < 2 ? "" : null, xbox360);
            return run;
        }

        /// <summary>
        /// Starts the game as the program does and ends it after its first frame; the engine's device,
        /// shaders and content stay set up for the test.
        /// </summary>
        internal static GameRun Started(bool xbox360 = false)
        {
            GameRun run = new GameRun();
            // xbox360 defaults to false here but to true in PlayMap. The Windows settings have
            // shadows and bloom off, as DeviceChangesApplyAtEndDraw checks.
            run.Play(frame => null, xbox360);
            return run;
        }

        static Geom MapGeom()
        {
            // The map's model is the first scene object of group 1, and its triangle is the
            // model's first geom.
            return ((BrainSceneObjectModel)MastersApplication.Singleton.Scene.Groups[1].GetAllSceneObjects()[0]).Geoms[0];
        }

        [Fact]
        public void FrameOfAShownMapDrawsItsModelWithShadowsAndBloomOn()
        {
            using (PlayMap())
            {
                Geom geom = MapGeom();
                BrainRenderBufferManager buffers = GraphicDevice.Renderer.RenderBuffers;
                // Finds the opaque tree's shader group for the geom's own frame shader; the group
                // has exactly one material, "m".
                BrainRenderGeometryShaderGroup shader = Array.Find(buffers.Geometry3D[0].Shaders, s => s.Shader == geom.FrameShader);
                BrainRenderGeometryMaterialGroup group = Assert.Single(shader.Materials);

                // PlayMap runs with the xbox360 settings, which have bloom on, so the lit 3D geom
                // gets Default_Bloom.
                Assert.Equal(ShaderList.Default_Bloom, geom.FrameShader.ID);
                Assert.Same(geom.RenderItem, Assert.Single(group.Items));
                Assert.Same(geom.RenderItem, Assert.Single(group.ShadowCasters));
                // HasDrawable must hold at every level, from tree to shader group to material
                // group, for the triangle to be drawn. The alpha and skinned trees stay empty.
                Assert.True(buffers.Geometry3D[0].HasDrawable && shader.HasDrawable && group.HasDrawable);
                Assert.False(buffers.Geometry3DAlpha[0].HasDrawable || buffers.GeometrySkinned[0].HasDrawable);
                // The map names black.tga, and the material resolves it to the engine's shared
                // GraphicDevice.BlackTexture.
                Assert.Same(GraphicDevice.BlackTexture, group.MaterialData.DiffuseTexture);
                Assert.Equal(3, geom.RenderItem.DrawCall.VertexCount);
                // the draw bound the material and the frame's constants
                Assert.Same(GraphicDevice.BlackTexture, geom.FrameShader.Parameters["DiffuseTexture"].GetValueTexture2D());
                Assert.Equal(GraphicDevice.ViewProjection, GraphicDevice.ShaderManager.GetShader(ShaderList.Default).Parameters["ViewProjectionMatrix"].GetValueMatrix());
                Assert.NotNull(GraphicDevice.Renderer.ShadowMapEngine);
                Assert.NotNull(GraphicDevice.Renderer.LDRLighting);
            }
        }

        [Fact]
        public void ShadowSplitsSpanTheSceneAndEachSplitsLightMatrixCoversIt()
        {
            using (PlayMap())
            {
                Renderer renderer = GraphicDevice.Renderer;
                BrainEffect receiver = GraphicDevice.ShaderManager.GetShader(ShaderList.ShadowMapsPSSMScene2SplitsSoft);
                // The far plane is the farthest point of the scene's box along the view direction,
                // with the near clip distance added. The first split then starts at the near
                // distance and the middle split sits halfway between near and far.
                Vector3 view = Vector3.Normalize(renderer.CameraTarget - renderer.CameraPosition);
                float far = float.MinValue;
                foreach (Vector3 corner in MastersApplication.Singleton.Scene.AABB.Corners)
                    far = Math.Max(far, Vector3.Dot(corner - renderer.CameraPosition, view));
                float near = renderer.CameraNearClip;
                far += near;

                Vector4 splits = receiver.Parameters["SplitDistances"].GetValueVector4();
                Assert.Equal(near, splits.X, 3);
                Assert.Equal((near + far) / 2, splits.Y, 3);
                Assert.Equal(far, splits.Z, 3);

                // each split's frustum fills its shadow map's texture square
                float aspect = (float)GraphicDevice.PresentParameters.BackBufferWidth / GraphicDevice.PresentParameters.BackBufferHeight;
                // Each of the two splits is rebuilt from its pair of split distances. Its eight
                // frustum corners are taken through that split's shadow matrix. After dividing by
                // W, their X and Y should span exactly 0 to 1, to within 0.01, so the split fills
                // its shadow map.
                for (int split = 0; split < 2; split++)
                {
                    Vector3[] corners = new Vector3[8];
                    new PSSMHelpers().CalculateFrustumCorners(renderer.CameraPosition, renderer.CameraTarget, Vector3.Up,
                        split == 0 ? splits.X : splits.Y, split == 0 ? splits.Y : splits.Z, renderer.CameraFov, aspect, 1, ref corners);
                    Matrix shadow = receiver.Parameters["ShadowMatrixRT" + split].GetValueMatrix();
                    float[] min = { float.MaxValue, float.MaxValue }, max = { float.MinValue, float.MinValue };
                    foreach (Vector3 corner in corners)
                    {
                        Vector4 texel = Vector4.Transform(corner, shadow);
                        min[0] = Math.Min(min[0], texel.X / texel.W); max[0] = Math.Max(max[0], texel.X / texel.W);
                        min[1] = Math.Min(min[1], texel.Y / texel.W); max[1] = Math.Max(max[1], texel.Y / texel.W);
                    }
                    Assert.Equal(new float[] { 0, 0, 1, 1 }, new float[] { min[0], min[1], max[0], max[1] }, (a, b) => Math.Abs(a - b) < 0.01f);
                }
                // The receiver shader reads the second split's render-target texture through
                // shadowMapTexture1.
                Assert.Same(renderer.ShadowMapEngine.ShadowTextureRT[1].GetTexture(), receiver.Parameters["shadowMapTexture1"].GetValueTexture2D());
            }
        }

        [Fact]
        public void BloomAndItsBlurDrawThroughTheirTargetsBackToTheBackBuffer()
        {
            using (Started(true))
            {
                BrainGraphics.LDR.BloomSettings settings = MastersApplication.Singleton.Scene.Settings.BloomSettings;
                Effect extract = GraphicDevice.ShaderManager.GetShader(ShaderList.BloomExtract).D3DEffect;
                Effect combine = GraphicDevice.ShaderManager.GetShader(ShaderList.BloomCombine).D3DEffect;
                Effect blur = GraphicDevice.ShaderManager.GetShader(ShaderList.GaussianBlur).D3DEffect;
                Assert.Equal(settings.BloomThreshold, extract.Parameters["BloomThreshold"].GetValueSingle());
                Assert.Equal(settings.BaseIntensity, combine.Parameters["BaseIntensity"].GetValueSingle());
                // The combine pass takes the resolved full-width scene as its base texture.
                Texture2D scene = combine.Parameters["BaseTexture"].GetValueTexture2D();
                Assert.IsType<ResolveTexture2D>(scene);
                Assert.Equal(GraphicDevice.PresentParameters.BackBufferWidth, scene.Width);

                // The frame's last blur is the bloom's: its vertical pass over the half-size target,
                // with normalised Gaussian weights of the preset's deviation.
                float[] weights = blur.Parameters["SampleWeights"].GetValueSingleArray(15);
                Vector2[] offsets = blur.Parameters["SampleOffsets"].GetValueVector2Array(15);
                float sum = 0;
                foreach (float weight in weights) sum += weight;
                // The 15 weights are normalised, so they sum to 1.
                Assert.Equal(1, sum, 4);
                // The ratio of the first two weights is the Gaussian exp(-1/(2σ²)) with σ =
                // BlurAmount, which ties the weights to the preset's deviation.
                Assert.Equal(Math.Exp(-1 / (2 * settings.BlurAmount * settings.BlurAmount)), weights[1] / weights[0], 4);
                // A non-zero Y with zero X marks the vertical pass. The texel size comes from half
                // the back-buffer height, which is the height of the bloom's half-size target.
                Assert.Equal(new Vector2(0, 3.5f / (GraphicDevice.PresentParameters.BackBufferHeight / 2)), offsets[3]);
                // Offsets come in mirrored pairs around the centre, so entry 4 is entry 3 negated.
                Assert.Equal(-offsets[3], offsets[4]);
                // After bloom, render target 0 is null again (the back buffer) and a depth-stencil
                // buffer is bound once more.
                Assert.Null(GraphicDevice.Direct3DDevice.GetRenderTarget(0));
                Assert.NotNull(GraphicDevice.Direct3DDevice.DepthStencilBuffer);
            }
        }

        [Fact]
        public void FogOfWarUploadsWhatIsSetBlursItAndClears()
        {
            FogOfWarTexture fog = null;
            // One value per texel of the square fog texture; only texel 5 is set, to all ones.
            uint[] data = new uint[FogOfWarTexture.Size * FogOfWarTexture.Size];
            uint[] uploaded = new uint[data.Length];
            data[5] = 0xFFFFFFFF;
            using (GameRun run = new GameRun())
            {
                run.Play(frame =>
                {
                    fog = GraphicDevice.Renderer.FogOfWarTexture;
                    // Reads the private m_OriginalTexture through reflection, because that texture
                    // is where Set's data is uploaded.
                    Texture2D original = (Texture2D)typeof(FogOfWarTexture).GetField("m_OriginalTexture", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fog);
                    original.GetData(uploaded);
                    // Changed is already false when each callback runs, so any data set in the
                    // previous frame has been uploaded by then.
                    Assert.False(fog.Changed);
                    if (frame == 1)
                    {
                        // Frame 1 sees an empty texture, then sets the data. Frame 2 sees exactly
                        // that data and clears it, and frame 3 sees zeros again.
                        Assert.Equal(new uint[data.Length], uploaded);
                        fog.Set(data);
                        return "";
                    }
                    if (frame == 2)
                    {
                        Assert.Equal(data, uploaded);
                        fog.Clear();
                        return "";
                    }
                    Assert.Equal(new uint[data.Length], uploaded);
                    return null;
                }, false);
                // the frame's shaders read the blurred texture; the blur ran over the 128 square
                Assert.Same(fog.RenderTexture, GraphicDevice.ShaderManager.GetShader(ShaderList.Default).Parameters["FogOfWarTexture"].GetValueTexture2D());
                Vector2[] offsets = GraphicDevice.ShaderManager.GetShader(ShaderList.GaussianBlur).Parameters["SampleOffsets"].GetValueVector2Array(2);
                // The blur's second offset is 1.5 texels of the fog texture's size, in Y.
                Assert.Equal(new Vector2(0, 1.5f / FogOfWarTexture.Size), offsets[1]);
            }
        }

        [Fact]
        public void DeviceChangesApplyAtEndDraw()
        {
            using (GameRun run = new GameRun())
            {
                run.Play(frame =>
                {
                    MastersApplication game = MastersApplication.Singleton;
                    Renderer renderer = GraphicDevice.Renderer;
                    PresentationParameters device = GraphicDevice.PresentParameters;
                    switch (frame)
                    {
                        // Cases 1 to 3 break to the lines after the switch. There
                        // RequiresDeviceChange is set and "" asks for another frame, so each
                        // frame's changes are applied before the next callback checks them.
                        case 1:
                            // Windows settings: no shadows, no bloom; both turned on.
                            Assert.Null(renderer.ShadowMapEngine);
                            Assert.Null(renderer.LDRLighting);
                            BrainRoot.EngineSettings.Shadows = ShadowQuality.Bit32Soft;
                            BrainRoot.EngineSettings.EngineLightingType = EngineLightingType.LowDynamicRange;
                            break;
                        case 2:
                            // The shadow engine created by frame 1's change uses screen-space
                            // shadows.
                            Assert.True(renderer.ShadowMapEngine.UseScreenSpaceShadows);
                            Assert.NotNull(renderer.LDRLighting);
                            BrainRoot.EngineSettings.ResolutionWidth = 800;
                            BrainRoot.EngineSettings.ResolutionHeight = 600;
                            BrainRoot.EngineSettings.MultiSampleType = MultiSampleType.FourSamples;
                            // The resolution and multisampling change needs a window change as
                            // well as a device change.
                            game.RequestDeviceWindowChange = true;
                            break;
                        case 3:
                            Assert.Equal(new int[] { 800, 600 }, new int[] { device.BackBufferWidth, device.BackBufferHeight });
                            // The device also comes back full screen after the window change.
                            Assert.True(device.IsFullScreen);
                            Assert.Equal(MultiSampleType.FourSamples, device.MultiSampleType);
                            // The screen-space shadow target is rebuilt at the new 800-pixel
                            // width.
                            Assert.Equal(800, renderer.ShadowMapEngine.m_ScreenSpaceShadowsRT.Width);
                            // After the device change the fog-of-war texture is marked Changed, so
                            // its data is uploaded again.
                            Assert.True(renderer.FogOfWarTexture.Changed);
                            BrainRoot.EngineSettings.EngineLightingType = EngineLightingType.HighDynamicRange;
                            BrainRoot.EngineSettings.MultiSampleType = MultiSampleType.None;
                            break;
                        default:
                            // Switching to high dynamic range lighting removes the LDR lighting.
                            // The last frame also checks that both change flags were cleared once
                            // the changes were applied.
                            Assert.Null(renderer.LDRLighting);
                            Assert.Equal(MultiSampleType.None, device.MultiSampleType);
                            Assert.False(game.RequiresDeviceChange || game.RequestDeviceWindowChange);
                            return null;
                    }
                    game.RequiresDeviceChange = true;
                    return "";
                }, false);
            }
        }

        [Fact]
        public void RendererMakesMotionBlurWhenTheSettingAsksAndItBlendsTheFrames()
        {
            using (Started())
            {
                // Started uses the Windows settings, which create no motion blur.
                Assert.Null(GraphicDevice.Renderer.MotionBlurScreenSpace);
                BrainRoot.EngineSettings.MotionBlur = true;
                // A new Renderer is built after the setting is turned on, so the constructor sees
                // MotionBlur as true and creates the effect.
                MotionBlurScreenSpace motionBlur = new Renderer().MotionBlurScreenSpace;
                List<PixelShader> shaders = new List<PixelShader>();
                // Records the device's pixel shader at each sprite draw; the finally below clears
                // the static hook so it cannot leak into other tests.
                SpriteBatch.SpriteDrawn = texture => shaders.Add(GraphicDevice.Direct3DDevice.PixelShader);
                try { motionBlur.Render(); }
                finally { SpriteBatch.SpriteDrawn = null; }
                // the frames are blended under the motion blur's pass, then copied back as they are
                Assert.NotNull(shaders[0]);
                // The first sprite is drawn with the motion blur's pixel shader bound. The second
                // is drawn with none, copying the result back unchanged.
                Assert.Null(shaders[1]);

                Effect blur = GraphicDevice.ShaderManager.GetShader(ShaderList.MotionBlur).D3DEffect;
                Texture2D last = blur.Parameters["BackBufferTexture0"].GetValueTexture2D();
                Texture2D current = blur.Parameters["BackBufferTexture1"].GetValueTexture2D();
                // The blend factor is 0.8, and the two inputs are distinct textures: the last
                // frame and the current one.
                Assert.Equal(0.8f, blur.Parameters["BlurFactor"].GetValueSingle());
                Assert.NotSame(last, current);
                Assert.Equal(GraphicDevice.PresentParameters.BackBufferWidth, current.Width);
                // Afterwards the back buffer is the render target again and depth testing is back
                // on.
                Assert.Null(GraphicDevice.Direct3DDevice.GetRenderTarget(0));
                Assert.True(GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable);
            }
        }

        [Fact]
        public void SpritesDrawUnderTheirEffectPassAndScreenSpaceShadowsMultiplyFromWhite()
        {
            using (Started(true))
            {
                GraphicsDevice device = GraphicDevice.Direct3DDevice;
                List<object> drawn = new List<object>();
                SpriteBatch.SpriteDrawn = texture => drawn.Add(device.PixelShader);
                try
                {
                    // a grayscale interface quad, then both passes of a blur
                    Brain2DRenderTree tree = new Brain2DRenderTree(0);
                    tree.Items.Add(new Brain2DRawRenderData { Type = Brain2DType.Quad, FX = Interface.Controls.ControlEffectID.Grayscale, Texture = GraphicDevice.WhiteTexture, Color = Color.White });
                    tree.Render();
                    new BrainGaussianBlur(64, 64, SurfaceFormat.Color).Blur(GraphicDevice.WhiteTexture);
                    // One sprite for the quad plus one for each of the blur's two passes makes
                    // three, and each is drawn with a pixel shader bound.
                    Assert.Equal(3, drawn.Count);
                    Assert.All(drawn, Assert.NotNull);

                    // the screen-space shadows start white, which multiplying the scene by leaves it as it is
                    ShadowMapEnginePSSM shadows = GraphicDevice.Renderer.ShadowMapEngine;
                    // Records only clears of the screen-space shadow target, along with the colour
                    // used.
                    GraphicsDevice.Cleared = (target, color) => { if (target == shadows.m_ScreenSpaceShadowsRT) drawn.Add(color); };
                    SpriteBatch.SpriteDrawn = null;
                    drawn.Clear();
                    shadows.CreateShadowMaps();
                    Assert.Equal(Color.White, Assert.Single(drawn));
                    drawn.Clear();
                    SpriteBatch.SpriteDrawn = texture => drawn.Add(new Blend[] { device.RenderState.SourceBlend, device.RenderState.DestinationBlend });
                    shadows.DrawShadows();
                    // Source × Zero plus destination × source colour gives destination × source, a
                    // plain multiply of the scene by the shadow target.
                    Assert.Equal(new Blend[] { Blend.Zero, Blend.SourceColor }, Assert.Single(drawn));
                }
                finally
                {
                    SpriteBatch.SpriteDrawn = null;
                    GraphicsDevice.Cleared = null;
                }
            }
        }

        [Fact]
        public void RenderTargetWithItsOwnDepthBufferGivesTheDevicesBackOnRestore()
        {
            using (Started())
            {
                DepthStencilBuffer original = GraphicDevice.Direct3DDevice.DepthStencilBuffer;
                // A target with its own depth format swaps in its own depth-stencil buffer while
                // it is enabled.
                BrainRenderTarget target = new BrainRenderTarget(64, 64, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                target.Enable(Color.Black);
                Assert.NotSame(original, GraphicDevice.Direct3DDevice.DepthStencilBuffer);
                target.Restore();
                // Restore must hand back the very same depth-stencil buffer that was bound before
                // Enable.
                Assert.Same(original, GraphicDevice.Direct3DDevice.DepthStencilBuffer);
            }
        }

        [Fact]
        public void LightingCacheKeepsEachLightInOneSlot()
        {
            using (Started())
            {
                BrainGraphics.Lighting.LightingMaterial material = new BrainGraphics.Lighting.LightingMaterial();
                material.UsesSingleLighting = true;
                for (int i = 0; i < 3; i++)
                    material.Lights[i] = new BrainSceneObjectPointLight(Color.White) { Intensity = i + 1 };
                material.BuildLightingCache();
                material.Lights[0] = null;
                // Rebuilding after slot 0 is emptied must not leave any light counted twice.
                material.BuildLightingCache();

                BrainRenderGeometryItem item = new BrainRenderGeometryItem(false);
                material.PopulateRenderlistItem(item);
                // Of the four colour slots, the two remaining lights (2 and 3) fill the first two
                // and the rest are zero.
                Assert.Equal(new float[] { 2, 3, 0, 0 }, Array.ConvertAll(item.constLightColorArray, color => color.W));
            }
        }

        /// <summary>
        /// Draws the geom's own draw call on the device and gives the normals NormalProcessor finds
        /// for its triangles (in vertex order when it has no index list).
        /// </summary>
        static Vector3[] DrawnFaceNormals(Geom geom)
        {
            // The declaration is bound first, so that the geom's draw call can be issued on the
            // device.
            GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
            geom.DrawCallParams.Draw();
            // The vertices are cloned so that computing normals leaves the geom's own vertex array
            // untouched.
            VertexFormat.Geometry3D[] vertices = (VertexFormat.Geometry3D[])((VertexFormat.Geometry3D[])geom.Vertices).Clone();
            // A geom without an index list is taken as six vertices forming two triangles in
            // order.
            int[] indices = geom.Indices == null ? new int[] { 0, 1, 2, 3, 4, 5 } : (int[])geom.Indices;
            NormalProcessor.Calculate(ref vertices, indices);
            return Array.ConvertAll(vertices, v => v.Normal);
        }

        static Vector2[] Corners(Geom geom, int far)
        {
            VertexFormat.Geometry3D[] vertices = (VertexFormat.Geometry3D[])geom.Vertices;
            // Returns vertex 0's and vertex far's positions as (X, Z) on the ground, followed by
            // their texture coordinates.
            return new Vector2[] { new Vector2(vertices[0].Position.X, vertices[0].Position.Z), new Vector2(vertices[far].Position.X, vertices[far].Position.Z),
                vertices[0].TexCoord1, vertices[far].TexCoord1 };
        }

        [Fact]
        public void LineSelectionBracketsEveryCornerOfTheUnitBox()
        {
            using (Started())
            {
                Geom3D geom = Geom3D.CreateLineSelection();
                VertexFormat.Geometry3D[] vertices = (VertexFormat.Geometry3D[])geom.Vertices;
                System.Collections.Generic.List<Vector3> corners = new System.Collections.Generic.List<Vector3>();
                // The vertices come in pairs, each pair being one line segment.
                for (int i = 0; i < vertices.Length; i += 2)
                {
                    Vector3 line = vertices[i + 1].Position - vertices[i].Position, end = vertices[i + 1].Position;
                    // Each segment runs 0.25 along a single axis, and its end stays within X and Y
                    // from 0 to 1 and Z from -1 to 0.
                    Assert.Equal(0.25f, Math.Abs(line.X) + Math.Abs(line.Y) + Math.Abs(line.Z));
                    Assert.True(end.X >= 0 && end.X <= 1 && end.Y >= 0 && end.Y <= 1 && end.Z >= -1 && end.Z <= 0);
                    if (!corners.Contains(vertices[i].Position)) corners.Add(vertices[i].Position);
                }
                // The distinct start points are the box's eight corners.
                Assert.Equal(8, corners.Count);
                GraphicDevice.Direct3DDevice.VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
                geom.DrawCallParams.Draw();
            }
        }

        [Fact]
        public void BillboardRectangleIsAnIndexedGridFacingUpWithWholeTextureCoordinates()
        {
            using (Started())
            {
                GeomBillboard geom = GeomBillboard.CreateRectangle(6, 4, 2, null, Color.White);
                // Vertex 15 is the far corner at (6, 4) in X and Z, with texture coordinate (1,
                // 1). Sixteen vertices make a 4 × 4 grid, so 3 × 3 cells of two triangles each
                // give 18 primitives.
                Assert.Equal(new Vector2[] { Vector2.Zero, new Vector2(6, 4), Vector2.Zero, new Vector2(1, 1) }, Corners(geom, 15));
                Assert.Equal(3 * 3 * 2, geom.DrawCallParams.PrimCount);
                Assert.All(DrawnFaceNormals(geom), normal => Assert.Equal(1, normal.Y, 5));
                Assert.Equal(ShaderList.Geometry3D_NoLights, geom.FrameShader.ID);
            }
        }

        [Fact]
        public void ModelRectangleAndPlaneLieOnTheGroundFacingUp()
        {
            using (Started())
            {
                ModelRectangle3D rectangle = new ModelRectangle3D(new Vector3(1, 0, 1), 2, 3, GraphicDevice.WhiteMaterial);
                // The rectangle centred at (1, 1) spans X from -1 to 3 and Z from -2 to 4, that is
                // 1 ± 2 and 1 ± 3. Its texture coordinates run from (0, 1) to (1, 0).
                Assert.Equal(new Vector2[] { new Vector2(-1, -2), new Vector2(3, 4), new Vector2(0, 1), new Vector2(1, 0) }, Corners(rectangle, 2));
                Assert.All(DrawnFaceNormals(rectangle), normal => Assert.Equal(1, normal.Y, 5));

                Plane3D plane = new Plane3D(4, 2, GraphicDevice.WhiteMaterial);
                // The plane runs from the origin to (4, -2) in X and Z, with vertex 80 as its far
                // corner.
                Assert.Equal(new Vector2[] { Vector2.Zero, new Vector2(4, -2), new Vector2(0, 1), new Vector2(1, 0) }, Corners(plane, 80));
                Assert.All(DrawnFaceNormals(plane), normal => Assert.Equal(1, normal.Y, 5));
                Assert.Equal(ShaderList.Default, plane.FrameShader.ID);
            }
        }

        [Fact]
        public void NormalsAverageTheFacesAroundEachVertex()
        {
            // A roof: two faces meeting at a ridge along Z, sloping down to +X and -X.
            VertexFormat.Geometry3D[] vertices = new VertexFormat.Geometry3D[6];
            // Vertices 0 and 1 lie on the ridge at y = 1. Vertices 2 and 3 are at x = 1 and
            // vertices 4 and 5 at x = -1, all at y = 0.
            Vector3[] positions = { new Vector3(0, 1, 0), new Vector3(0, 1, -1), new Vector3(1, 0, 0), new Vector3(1, 0, -1), new Vector3(-1, 0, 0), new Vector3(-1, 0, -1) };
            for (int i = 0; i < 6; i++) vertices[i].Position = positions[i];

            NormalProcessor.Calculate(ref vertices, new int[] { 0, 2, 1, 1, 2, 3, 0, 1, 4, 1, 5, 4 });

            // Ridge vertex 0 touches both slopes. Their normals (1,1,0)/√2 and (-1,1,0)/√2 average
            // to straight up.
            Assert.Equal(Vector3.Up, vertices[0].Normal);
            // Vertex 3 touches only the +X slope, so it keeps that face's normal, (1,1,0)
            // normalised.
            Assert.Equal(0, Vector3.Distance(Vector3.Normalize(new Vector3(1, 1, 0)), vertices[3].Normal), 5);
        }

        [Fact]
        public void TangentsFromAnIndexBufferReachVerticesPastSignedShortIndices()
        {
            using (Started())
            {
                // A quad on the ground textured along +X, its four vertices at index 40000 and on.
                VertexFormat.Geometry3D[] vertices = new VertexFormat.Geometry3D[40004];
                for (int i = 0; i < 4; i++)
                {
                    vertices[40000 + i].Position = new Vector3(i % 2, 0, -(i / 2));
                    vertices[40000 + i].TexCoord1 = new Vector2(i % 2, i / 2);
                    vertices[40000 + i].Normal = Vector3.Up;
                }
                VertexBuffer buffer = GraphicDevice.CreateVertexBuffer(null, vertices.Length * VertexFormat.Geometry3D.Size, BufferUsage.None, vertices);
                // These indices are above 32767, so they would come out negative if read as signed
                // shorts; only the last four vertices of the buffer are set.
                IndexBuffer indices = GraphicDevice.CreateIndexBuffer(null, new ushort[] { 40000, 40002, 40001, 40001, 40002, 40003 });
                VertexDeclaration declaration = VertexFormat.Geometry3D.VertexDeclaration;

                TangentCalculator.CalculateTangents(indices, ref buffer, ref declaration, true, true, 0);

                buffer.GetData(vertices);
                Assert.Equal(Vector3.Right, vertices[40003].Tangent);
                Assert.Equal(Vector3.Forward, vertices[40003].BiNormal);
            }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void SampleOffsetsAreTexelsCentredOnThePixel(int size)
        {
            // All three grids are built for a 100 × 50 texture, so one texel is 0.01 across and
            // 0.02 down.
            Vector4[] offsets = size == 2 ? SamplingHelper.Get2x2Offsets(100, 50) : size == 3 ? SamplingHelper.Get3x3Offsets(100, 50) : SamplingHelper.Get4x4Offsets(100, 50);
            float x = 0, y = 0;
            foreach (Vector4 offset in offsets) { x += offset.X; y += offset.Y; }
            Assert.Equal(size * size, offsets.Length);
            // The offsets sum to zero in both X and Y, so each grid is centred on the pixel.
            Assert.Equal(0, x, 5);
            Assert.Equal(0, y, 5);
            // Entries step first in Y and then by columns. Going from 0 to 1 moves one texel down
            // (0.02), and going from 1 to size + 1 moves one texel across (0.01).
            Assert.Equal(new Vector2(0.01f, 0.02f), new Vector2(offsets[size + 1].X - offsets[1].X, offsets[1].Y - offsets[0].Y));
        }

        [Fact]
        public void SunLightCyclesItsColoursThroughTheDay()
        {
            SunLight sun = new SunLight();
            sun.Update(360 / 22f);
            Assert.Equal(new Color(183, 183, 183), sun.Color);
            sun.Update(1080 / 22f);
            Assert.Equal(Color.White, sun.Color);
        }

        [Fact]
        public void TextureAnimationsFollowTheTime()
        {
            TextureAnimationScrolling scrolling = new TextureAnimationScrolling(0.1f, 0.2f);
            scrolling.Update(0.016f, 5);
            // The translation is speed × the second argument: 0.1 × 5 = 0.5 and 0.2 × 5 = 1.
            Assert.Equal(new Vector3(0.5f, 1, 0), scrolling.TransformationMatrix.Translation);

            using (Started())
            {
                string[] frames = { @"Content\Textures\White.tga", @"Content\Textures\black.tga", @"Content\Textures\default.bmp" };
                TextureAnimationSequence loop = new TextureAnimationSequence(frames, 10, true), once = new TextureAnimationSequence(frames, 10, false);
                // At 10 frames a second, 0.85 s gives frame 8; looping over three frames, 8 mod 3
                // = 2 selects default.bmp.
                loop.Update(0.1f, 0.85f);
                Assert.Same(GraphicDevice.DefaultTexture, loop.GetCurrentTexture());
                // 0.15 s gives frame 1, the black texture, and the sequence is not yet finished.
                once.Update(0.15f, 0.15f);
                Assert.Same(GraphicDevice.BlackTexture, once.GetCurrentTexture());
                Assert.False(once.Finished);
                // 0.65 s would be frame 6. The non-looping sequence stops on its last frame and
                // reports Finished.
                once.Update(0.5f, 0.65f);
                Assert.Same(GraphicDevice.DefaultTexture, once.GetCurrentTexture());
                Assert.True(once.Finished);
            }
        }
    }
}
