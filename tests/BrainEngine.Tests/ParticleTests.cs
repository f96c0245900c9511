/*
 * Exercises the particle system end to end: reading an effect from a hand-built content stream and
 * from XML, the emitter life cycle against the shared particle pool, the vertices written for
 * drawing, scene lights, presets, copying and decal ageing. Effects run either through Step, which
 * calls Update with a fixed time, or inside a GameRun frame loop, where the callback's frame
 * number decides when to add, play and inspect. The particle pool is static and shared, so tests
 * measure it against a count taken first and stop their effects to hand particles back.
 * WithoutContentPipeline clears the device's static pipeline field by reflection for the length of
 * one action.
 */
using System;
using System.IO;
using System.Reflection;
using BrainEngine.BrainEffects;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainParticleSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static BrainEngine.BrainGraphics.VertexFormat;

namespace BrainEngine.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; the null check
        /// on Randomizer keeps the shared initialisation to the first time in the process.
        /// </summary>
        public ParticleTests()
        {
            // The program's start: the random generator and the particle pool.
            if (BrainRoot.Randomizer == null)
                BrainRoot.Initialize(AppContext.BaseDirectory);
        }

        /// <summary>
        /// Advances an effect by an exact time step without a game loop; for example Step(effect,
        /// 0.25) passes an ElapsedGameTime of 250 ms.
        /// </summary>
        internal static void Step(BrainSceneObject effect, double seconds)
        {
            effect.Update(new BrainTime { ElapsedGameTime = TimeSpan.FromSeconds(seconds) });
        }

        // The editor's setup: a device without a content pipeline (GraphicDevice.Initialize with no services).
        internal static void WithoutContentPipeline(Action action)
        {
            // The pipeline sits in a private static field, so reflection is the way in; the name
            // must match the field exactly or field is null and the next call throws.
            FieldInfo field = typeof(GraphicDevice).GetField("m_ContentPipeline", BindingFlags.NonPublic | BindingFlags.Static);
            object pipeline = field.GetValue(null);
            // Nulled before the action and put back in finally, so an action that throws still
            // leaves the pipeline in place for later tests.
            field.SetValue(null, null);
            try { action(); }
            finally { field.SetValue(null, pipeline); }
        }

        /// <summary>
        /// Writes a curve record: the token, the key count (half the float count, since keys come
        /// as time/value pairs), each float in order, then the string Linear; Curve(w, t, 0, 0, 1,
        /// 90) writes count 2 and keys (0, 0) and (1, 90).
        /// </summary>
        static void Curve(ContentWriter w, string token, params float[] keys)
        {
            w.Write(token);
            w.Write(keys.Length / 2);
            foreach (float f in keys)
                w.Write(f);
            w.Write("Linear");
        }

        // An effect in the order BrainSceneObjectParticleEffect.Read and its parts read it.
        static void WriteFire(ContentWriter w)
        {
            // The stream is purely positional: every write below must match the reader's order and
            // type, so an int where a float is read, or a skipped value, shifts everything after
            // it.
            w.Write("TOKEN_BRAINSCENEOBJECT_BEGIN"); w.Write("TOKEN_NAME_BEGIN"); w.Write("Fire"); w.Write("TOKEN_BRAINSCENEOBJECT_END");
            w.Write("TOKEN_EMITTER_LIST_BEGIN"); w.Write(1); w.Write("TOKEN_BrainParticleEmitter_BEGIN");

            w.Write("TOKEN_EMITTERPROPS_BEGIN"); w.Write("TOKEN_GENERALDATA_BEGIN");
            // These enums go as ints, while the alignment, spawn type and special effect below go
            // as floats, each following the type read at that spot.
            w.Write(9f); w.Write((int)ParticleForceType.Outward); w.Write((int)EmitterType.Explosion);
            // Of these the test checks MaxAge 3, Loop false, SpawnRate 40 and SpawnRateMultiplier
            // 1.
            w.Write(9f); w.Write(2f); w.Write(3f); w.Write(false); w.Write(false); w.Write(40); w.Write(1); w.Write(false);
            // The delay, later checked as the value Play arms the timer with.
            w.Write(0.5f);
            w.Write((float)ScreenAlignmentType.YPlane); w.Write((float)BrainEmitterSpawnType.Box);
            // Read back as OuterLength 4, InnerWidth 1, OuterWidth 6 and InnerLength 2.
            w.Write(4f); w.Write(1f); w.Write(6f); w.Write(2f);
            w.Write(1.5f); w.Write(new Color(10, 20, 30, 40));
            // Four angle values; the third, 30, comes back as VerticalAngleDirection.Min.
            w.Write(10f); w.Write(20f); w.Write(30f); w.Write(40f);
            w.Write((float)EmitterSpecialEffect.HeatHaze); w.Write(0.25f); w.Write(0f);
            // Yaw keys 0 at time 0 and 90 at time 1.
            Curve(w, "TOKEN_YAWCURVE_BEGIN", 0f, 0f, 1f, 90f);
            w.Write("TOKEN_BrainParticleEmitter_END");

            w.Write("TOKEN_PARTICLESPAWNPROPS_BEGIN"); w.Write("TOKEN_GENERALPROPS_BEGIN");
            // Eight particle floats; the first, fifth and seventh come back as MaximumLife 1.5,
            // WidthStart 2 and HeightStart 3.
            foreach (float f in new float[] { 1.5f, 0f, 0f, 0f, 2f, 0f, 3f, 0f })
                w.Write(f);
            w.Write(false);
            foreach (float f in new float[] { 0f, 0f, 0f, 0f, 0f, 0f })
                w.Write(f);
            w.Write(false);
            // Alpha falls linearly from 255 to 0 over the normalised life.
            Curve(w, "TOKEN_AlphaOverLifeCurve_BEGIN", 0f, 255f, 1f, 0f);
            w.Write("TOKEN_PARTICLESPAWNPROPS_END");

            // Alpha blending on, with source and destination blends both One.
            w.Write("TOKEN_BRAINMATERIAL_BEGIN"); w.Write("TOKEN_ALPHABLEND_BEGIN"); w.Write(true); w.Write((int)Blend.One); w.Write((int)Blend.One); w.Write("TOKEN_BRAINMATERIAL_END");
            w.Write("TOKEN_BrainParticleEmitter_END"); w.Write("TOKEN_GEOM_END");

            w.Write("TOKEN_LIGHT_BEGIN");
            // Light position, three floats, then red, green and blue as bytes, read back as
            // Color(255, 128, 0).
            w.Write(new Vector3(1, 2, 3)); w.Write(1f); w.Write(8f); w.Write(2f); w.Write((byte)255); w.Write((byte)128); w.Write((byte)0);
            w.Write("TOKEN_BRAINSCENEOBJECT_END"); w.Write("");
            w.Write("TOKEN_BrainSceneObjectParticleEffect_END");
        }

        [Fact]
        public void EffectLoadsFromTheEffectsPackAndItsDelayHoldsThePlay()
        {
            // Assigned inside the frame callback and asserted only after the run is disposed.
            BrainSceneObjectParticleEffect effect = null;
            using (GameRun run = new GameRun())
            {
                // Registers the fire stream under this asset name with the named reader, so
                // loading goes through the content reader.
                run.Add(@"Content\Effects\fire", "BrainEngine.ContentReaders.ParticleEffectReader", WriteFire);
                // Returning null ends the run after this frame; the other frame-loop tests return
                // a string to ask for another.
                run.Play(frame =>
                {
                    effect = GraphicDevice.ContentPipeline.Load<BrainSceneObjectParticleEffect>(@"Content\Effects\fire");
                    return null;
                });
            }

            Assert.Equal("Fire", effect.Name);
            BrainParticleEmitter emitter = Assert.Single(effect.Emitters);
            BrainEmitterProperties p = emitter.Properties;
            Assert.Equal(new object[] { ParticleForceType.Outward, EmitterType.Explosion, 0.5f, 3f, false, 40, 1 },
                new object[] { p.ForceType, p.EmitterType, p.Delay, p.MaxAge, p.Loop, p.SpawnRate, p.SpawnRateMultiplier });
            Assert.Equal(new object[] { ScreenAlignmentType.YPlane, BrainEmitterSpawnType.Box, 4f, 1f, 6f, 2f, new Color(10, 20, 30, 40), 30f, EmitterSpecialEffect.HeatHaze },
                new object[] { p.ScreenAligned, p.SpawnType, p.OuterLength, p.InnerWidth, p.OuterWidth, p.InnerLength, p.EmitterColor, p.VerticalAngleDirection.Min, p.SpecialEffect });
            // Curve lookups scale time by the age given: 1.5 of a 3-second MaxAge is halfway, so
            // the linear yaw keys 0 to 90 give 45.
            Assert.Equal(45f, p.YawCurve.GetValueAt(1.5f, 3f));
            // Likewise 0.75 of a 1.5-second MaximumLife is halfway along alpha 255 to 0, giving
            // 127.5.
            Assert.Equal(127.5f, emitter.ParticleProperties.AlphaCurve.GetValueAt(0.75f, 1.5f));
            Assert.Equal(new object[] { 1.5f, 2f, 3f, Blend.One }, new object[] { emitter.ParticleProperties.MaximumLife,
                emitter.ParticleProperties.WidthStart, emitter.ParticleProperties.HeightStart, emitter.BrainMaterial.DestinationBlending });
            Assert.Equal(new Vector3(1, 2, 3), effect.Light.Position);
            Assert.Equal(new Color(255, 128, 0), effect.Light.Color);

            // Play arms the emitter's delay timer with Properties.Delay; Stop afterwards hands any
            // particles back to the shared pool.
            effect.Play();
            Assert.Equal(0.5f, emitter.DelayTimer);
            effect.Stop();
        }

        [Fact]
        public void EffectSavedAsXmlReadsBackTheSame()
        {
            // CreateSimple2 gives two emitters, listed Emitter2 then Emitter1; each change below
            // is checked after reading back.
            BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple2();
            BrainEmitterProperties p = effect.Emitters[0].Properties;
            p.Delay = 0.75f;
            p.EmitterType = EmitterType.SingleParticle;
            p.SpawnType = BrainEmitterSpawnType.Floor;
            p.ScreenAligned = ScreenAlignmentType.XZPlane;
            p.EmitterColor = new Color(1, 2, 3, 4);
            p.HorizontalAngleDirection = new MinMaxVar<float>(5, 15);
            p.UVScrollingSpeed = new Vector2(0.5f, 1);
            // Adds a key between the curve's end keys, so three values are expected back.
            p.YawCurve.Add(0.5f, 30f);
            effect.Emitters[0].ParticleProperties.ColorCurve.Add(0.5f, new Color(9, 8, 7, 6));
            effect.Emitters[1].ParticleProperties.HeightAsWidthCurve = false;
            // GetTempFileName creates the file; finally deletes it whatever the outcome.
            string file = Path.GetTempFileName();

            // Created before the culture switch and filled only by ReadFromXmlEdFile.
            BrainSceneObjectParticleEffect read = new BrainSceneObjectParticleEffect();
            // Saved and read back on a machine whose numbers use a decimal comma.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting writes 0,75 for 0.75, so the round trip passes only if writing and
            // reading agree under this culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Run without a content pipeline, as the editor does.
                WithoutContentPipeline(() =>
                {
                    effect.WriteToXmlEdFile(file);
                    read.ReadFromXmlEdFile(file);
                });
            }
            finally
            {
                // Restored in finally so an exception in the try cannot leave the German culture
                // in place for other tests.
                System.Globalization.CultureInfo.CurrentCulture = culture;
                File.Delete(file);
            }

            Assert.Equal("an Effect", read.Name);
            // Emitter order survives the save.
            Assert.Equal(new[] { "Emitter2", "Emitter1" }, read.Emitters.ConvertAll(e => e.Name));
            BrainEmitterProperties q = read.Emitters[0].Properties;
            Assert.Equal(new object[] { 0.75f, EmitterType.SingleParticle, BrainEmitterSpawnType.Floor, ScreenAlignmentType.XZPlane, new Color(1, 2, 3, 4), 15f, new Vector2(0.5f, 1) },
                new object[] { q.Delay, q.EmitterType, q.SpawnType, q.ScreenAligned, q.EmitterColor, q.HorizontalAngleDirection.Max, q.UVScrollingSpeed });
            // The added 30 sits between the curve's two zero end values.
            Assert.Equal(new float[] { 0, 30, 0 }, q.YawCurve.Values);
            Assert.Equal(new Color(9, 8, 7, 6), read.Emitters[0].ParticleProperties.ColorCurve.Values[1]);
            // WeightVariation was not changed, so 1 is the value carried through the file.
            Assert.Equal(1f, read.Emitters[0].ParticleProperties.WeightVariation);
            Assert.False(read.Emitters[1].ParticleProperties.HeightAsWidthCurve);
            // Materials come back per emitter: One on the first, InverseSourceAlpha with NoZWrite
            // on the second.
            Assert.Equal(new object[] { Blend.One, Blend.InverseSourceAlpha, true }, new object[] { read.Emitters[0].BrainMaterial.DestinationBlending,
                read.Emitters[1].BrainMaterial.DestinationBlending, read.Emitters[1].BrainMaterial.NoZWrite });

            // The delay read from XML must arm the timer as the content-loaded one does.
            read.Emitters[0].Play();
            Assert.Equal(0.75f, read.Emitters[0].DelayTimer);
            read.Stop();
        }

        [Fact]
        public void LoopingAndOneShotEmittersSpawnAgeAndHandTheirParticlesBack()
        {
            BrainSceneObjectParticleEffect effect = new BrainSceneObjectParticleEffect();
            // AddSimpleEmitter creates and attaches the emitter, which is then tuned through the
            // returned reference.
            BrainParticleEmitter loop = effect.AddSimpleEmitter("loop");
            loop.Properties.SpawnRate = 10;
            BrainParticleEmitter shot = effect.AddSimpleEmitter("shot");
            // A non-looping Explosion, expected to take its whole SpawnRate of 5 from the pool on
            // Play.
            shot.Properties.EmitterType = EmitterType.Explosion;
            shot.Properties.Loop = false;
            shot.Properties.SpawnRate = 5;
            foreach (BrainParticleEmitter emitter in effect.Emitters)
            {
                // A fixed half-second life with no variation makes the pool counts at each step
                // predictable.
                emitter.ParticleProperties.MaximumLife = 0.5f;
                emitter.ParticleProperties.MaximumLifeVariation = 0f;
            }
            // The pool is static and shared by all tests, so counts are checked relative to this
            // snapshot.
            int pool = BrainSingleParticle.ParticlePool.Count;
            // The renderer reads the emitters' state through the base class.
            BrainParticleEmitterBase looping = loop, oneshot = shot;
            Assert.Equal(BrainEmitterState.Stoped, looping.State);

            // Play takes 5 for the burst and moves the one-shot straight to waiting; the looping
            // emitter has spawned nothing yet.
            effect.Play();
            Assert.Equal(pool - 5, BrainSingleParticle.ParticlePool.Count);
            Assert.Equal(BrainEmitterState.WaitingForParticlesToFinish, oneshot.State);
            Step(effect, 0.25);
            // After a quarter second the looping emitter at 10 per second has two particles out
            // beside the burst of 5.
            Assert.Equal(pool - 7, BrainSingleParticle.ParticlePool.Count);
            Step(effect, 0.25);
            // At half a second the burst reaches its 0.5 s life and returns, leaving the one-shot
            // Completed with 3 looping particles still out.
            Assert.Equal(pool - 3, BrainSingleParticle.ParticlePool.Count);
            Assert.Equal(new[] { BrainEmitterState.Playing, BrainEmitterState.Completed }, new[] { looping.State, oneshot.State });
            // An effect with a Playing emitter cannot be disposed yet.
            Assert.False(effect.CanBeDisposed);

            // StopNaturally ends spawning but lets live particles finish their life, unlike Stop.
            loop.StopNaturally();
            Step(effect, 0.1);
            Assert.Equal(BrainEmitterState.WaitingForParticlesToFinish, looping.State);
            Step(effect, 0.15);
            // After 0.25 s in all the last looping particles have aged out: the emitter is
            // Completed, every particle is back and the effect may be disposed.
            Assert.Equal(BrainEmitterState.Completed, looping.State);
            Assert.True(effect.CanBeDisposed);
            Assert.Equal(pool, BrainSingleParticle.ParticlePool.Count);

            loop.Play();
            Step(effect, 0.3);
            // Stop ends at once: the state goes straight to Stoped and live particles return
            // without ageing out.
            loop.Stop();
            Assert.Equal(BrainEmitterState.Stoped, looping.State);
            Assert.False(loop.HasAliveParticles);
            Assert.Equal(pool, BrainSingleParticle.ParticlePool.Count);
        }

        /// <summary>
        /// One emitter spawning at a single point with a fixed 2 by 3 size, full alpha for its
        /// whole life and a 10-second MaxAge, so tests see known values.
        /// </summary>
        static BrainSceneObjectParticleEffect Spark(EmitterType type, int rate)
        {
            BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple();
            BrainParticleEmitter emitter = effect.Emitters[0];
            emitter.Properties.EmitterType = type;
            emitter.Properties.SpawnType = BrainEmitterSpawnType.Point;
            emitter.Properties.SpawnRate = rate;
            emitter.Properties.MaxAge = 10;
            emitter.ParticleProperties.WidthStart = 2;
            emitter.ParticleProperties.HeightStart = 3;
            // Alpha held at 255 from time 0 to 1 keeps the vertex colour white.
            emitter.ParticleProperties.AlphaCurve.SetValues(new float[] { 0, 1 }, new float[] { 255, 255 });
            return effect;
        }

        [Fact]
        public void LiveParticleIsWrittenAsTwoTrianglesAtItsPlace()
        {
            BrainSceneObjectParticleEffect effect = Spark(EmitterType.SingleParticle, 1);
            // The translation is the position every vertex of the particle is expected at.
            effect.SetWorldMatrix(Matrix.CreateTranslation(1, 2, 3));
            effect.Emitters[0].Properties.ScreenAligned = ScreenAlignmentType.YPlane;
            BrainParticleVertex[] vertices = null;
            object[] axes = null;
            int written = 0;
            using (GameRun run = new GameRun())
            {
                run.Play(frame =>
                {
                    // Frame 1 adds and plays the effect and returns a string to ask for another
                    // frame; the next frame reads what drawing wrote.
                    if (frame == 1)
                    {
                        Masters.MastersApplication.Singleton.Scene.DynamicObjectsGroup.AddSceneObject(effect);
                        effect.Play();
                        return "";
                    }
                    written = BrainParticleDataTree.ParticleCountUsed[0];
                    // Cloned so later writes into the shared static buffer cannot change what is
                    // checked after the run.
                    vertices = (BrainParticleVertex[])BrainParticleDataTree.TemporaryParticleVertexBuffer0.Clone();
                    // EffectParameter keeps its value in a private field; reading it shows the
                    // view axes the emitter set on its shader.
                    FieldInfo value = typeof(EffectParameter).GetField("m_Value", BindingFlags.NonPublic | BindingFlags.Instance);
                    EffectParameterCollection parameters = effect.Emitters[0].FrameShader.Parameters;
                    axes = new[] { value.GetValue(parameters["ViewVectorUp"]), value.GetValue(parameters["ViewVectorRight"]) };
                    return null;
                });
            }

            Assert.Equal(1, written);
            // Aligned to the Y plane, the quad lies in XZ.
            Assert.Equal(new object[] { Vector3.Forward, Vector3.Right }, axes);
            // Each vertex carries the full signed width and height, 2 and 3, as its corner offset;
            // six vertices make two triangles, the second repeating corners (2, 3) and (-2, -3).
            Vector2[] corners = { new Vector2(-2, -3), new Vector2(2, 3), new Vector2(-2, 3), new Vector2(2, 3), new Vector2(-2, -3), new Vector2(2, -3) };
            // Texture coordinates follow the corners: v is 1 at the bottom edge (-3) and 0 at the
            // top, u runs 0 to 1 from left to right.
            Vector2[] texture = { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(new Vector3(1, 2, 3), vertices[i].Position);
                Assert.Equal(Color.White, vertices[i].Color);
                Assert.Equal(corners[i], new Vector2(vertices[i].ParticleSize.X, vertices[i].ParticleSize.Y));
                Assert.Equal(texture[i], vertices[i].TexCoord1);
            }
        }

        [Fact]
        public void EffectInAShownSceneReachesTheParticleListEachFrameAndLightsTheScene()
        {
            // A looping burst, so what lives does not hang on the frames' real time.
            BrainSceneObjectParticleEffect effect = Spark(EmitterType.Explosion, 50);
            // A 10-second life keeps all 50 burst particles alive across the few frames.
            effect.Emitters[0].ParticleProperties.MaximumLife = 10;
            effect.Light = new BrainSceneObjectPointLight(new Color(255, 160, 0));
            effect.SetWorldMatrix(Matrix.CreateTranslation(2, 0, 1));
            int pool = 0;
            using (GameRun run = new GameRun())
            {
                run.Play(frame =>
                {
                    BrainScene scene = Masters.MastersApplication.Singleton.Scene;
                    if (frame == 1)
                    {
                        // The pool is measured on the first frame, inside the run, after GameRun's
                        // own setup.
                        pool = BrainSingleParticle.ParticlePool.Count;
                        scene.DynamicObjectsGroup.AddSceneObject(effect);
                        // Called after adding the effect, so its light is among those gathered.
                        scene.GetAllSceneLights();
                        effect.Play();
                        return "";
                    }
                    // Every later frame checks the burst still holds 50 pool particles and that
                    // all 50 reached the drawing list.
                    Assert.Equal(pool - 50, BrainSingleParticle.ParticlePool.Count);
                    Assert.Equal(50, BrainParticleDataTree.ParticleCountUsed[0]);
                    Assert.Contains(effect.Light, GraphicDevice.Renderer.SceneLights);
                    // The light's sphere centre is expected one unit above the effect's world
                    // position (2, 0, 1).
                    Assert.Equal(new Vector3(2, 1, 1), effect.Light.BoundingSphere.Center);
                    // Keeps checking through frame 5, then null ends the run.
                    return frame < 5 ? "" : null;
                });
            }
        }

        [Fact]
        public void PresetsBuildPlayableEmitters()
        {
            BrainSceneObjectParticleEffect simple = BrainSceneObjectParticleEffect.CreateSimple();
            // CreateSimple uses InverseSourceAlpha without depth writes; CreateSimple2's first
            // emitter blends One/One with zero start speed.
            Assert.Equal(new object[] { "an Effect", "an Emitter", Blend.InverseSourceAlpha, true }, new object[] { simple.Name,
                simple.Emitters[0].Name, simple.Emitters[0].BrainMaterial.DestinationBlending, simple.Emitters[0].BrainMaterial.NoZWrite });
            BrainSceneObjectParticleEffect two = BrainSceneObjectParticleEffect.CreateSimple2();
            Assert.Equal(new object[] { Blend.One, Blend.One, 0f, Blend.InverseSourceAlpha }, new object[] { two.Emitters[0].BrainMaterial.SourceBlending,
                two.Emitters[0].BrainMaterial.DestinationBlending, two.Emitters[0].ParticleProperties.SpeedStart, two.Emitters[1].BrainMaterial.DestinationBlending });

            // CreateRandom is random, so twenty tries check the ranges it keeps: spawn type 0 to
            // 2, rate 5 to 99, outer sizes at least the inner ones, colour curves spanning 0 to 1
            // and a width of at least 0.1.
            for (int i = 0; i < 20; i++)
            {
                BrainParticleEmitter emitter = simple.AddSimpleEmitter("random");
                emitter.CreateRandom();
                BrainEmitterProperties p = emitter.Properties;
                Assert.InRange((int)p.SpawnType, 0, 2);
                Assert.InRange(p.SpawnRate, 5, 99);
                Assert.True(p.OuterLength >= p.InnerLength && p.OuterWidth >= p.InnerWidth);
                float[] times = emitter.ParticleProperties.ColorCurve.Times;
                Assert.Equal(new[] { 0f, 1f }, new[] { times[0], times[times.Length - 1] });
                Assert.True(emitter.ParticleProperties.WidthStart >= 0.1f);
            }
            // The random emitters and the preset run for two seconds in 0.2-second steps, which
            // fails only if an update throws; Stop returns their particles.
            simple.Play();
            for (int i = 0; i < 10; i++)
                Step(simple, 0.2);
            simple.Stop();
        }

        [Fact]
        public void CopiedEffectOwnsItsEmittersAndLight()
        {
            BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple2();
            effect.Light = new BrainSceneObjectPointLight(Color.Red);
            effect.Light.Position = new Vector3(4, 5, 6);
            effect.Emitters[0].Properties.SpawnRate = 33;
            effect.Emitters[0].Properties.SingleParticle = true;
            effect.Emitters[0].Properties.SpawnRateMultiplier = 2;

            // The copy gets its own emitters and light, each emitter pointing back to the copy.
            BrainSceneObjectParticleEffect copy = new BrainSceneObjectParticleEffect(effect);
            // Changed and played on the copy only; the source must keep 33 and stay Stoped.
            copy.Emitters[0].Properties.SpawnRate = 44;
            copy.Play();

            Assert.Equal(new[] { "Emitter2", "Emitter1" }, copy.Emitters.ConvertAll(e => e.Name));
            Assert.Same(copy, copy.Emitters[1].ParticleEffectRef);
            Assert.Equal(33, effect.Emitters[0].Properties.SpawnRate);
            // Other emitter settings carry over.
            Assert.Equal(new object[] { true, 2 }, new object[] { copy.Emitters[0].Properties.SingleParticle, copy.Emitters[0].Properties.SpawnRateMultiplier });
            Assert.Equal(BrainEmitterState.Stoped, effect.Emitters[0].State);
            Assert.NotSame(effect.Light, copy.Light);
            Assert.Equal(new Vector3(4, 5, 6), copy.Light.Position);
            copy.Stop();
        }

        [Fact]
        public void DecalsAgeAndGoPastTheirAge()
        {
            // One decal expires before the second update, the other does not.
            DecalBatch batch = new DecalBatch();
            batch.Decals.Add(new Decal { MaxAge = 0.4f });
            batch.Decals.Add(new Decal { MaxAge = 2f });
            BrainTime time = new BrainTime { ElapsedGameTime = TimeSpan.FromSeconds(0.25) };

            batch.Update(time);
            Assert.Equal(new[] { 0.25f, 0.25f }, batch.Decals.ConvertAll(d => d.Age));
            // At 0.5 s the decal with MaxAge 0.4 is gone, leaving the other at age 0.5; after the
            // first 0.25 s both remained.
            batch.Update(time);
            Assert.Equal(0.5f, Assert.Single(batch.Decals).Age);
        }
    }
}
