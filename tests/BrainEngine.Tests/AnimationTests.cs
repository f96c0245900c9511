/*
 * Tests the engine's skinned animation, its sine and linear animators and a point light's preset
 * motion. There are two ways in. WalkerMap builds a game run whose start map holds a skinned
 * walker and a point light, and the tests play it frame by frame through GameRun.Play or
 * FixedSteps. ReadWalker loads only the walker's skin from an in-memory xnb through MemoryContent,
 * so a SkinAnimator can be stepped by hand with Seconds. Both use the clips that WriteSkin writes,
 * and every expected position below is traced from them; AssertNear and Near compare within 1e-4.
 */
using System;
using System.IO;
using BrainEngine.BrainAnimation;
using Masters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Xunit;

namespace BrainEngine.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// The skin of the walker, after TOKEN_SKIN_BEGIN in the order Skin.Read reads it: a root joint
        /// and a child turned a quarter about Z one unit above it (its inverse bind one unit down).
        /// Clip 0 has 4 frames at 10 a second, the root at (f, 0, 0) in frame f; clip 1 has 3 frames,
        /// the root at (0, f + 1, 0). The child keeps its initial matrix.
        /// </summary>
        static void WriteSkin(ContentWriter w)
        {
            // The 7 matches the keyframe matrices written next: 4 for clip 0, then 3 for clip 1.
            w.Write("TOKEN_SKIN_BEGIN"); w.Write(2); w.Write(7);
            for (int f = 0; f < 4; f++) w.Write(Matrix.CreateTranslation(f, 0, 0));
            for (int f = 0; f < 3; f++) w.Write(Matrix.CreateTranslation(0, f + 1, 0));
            w.Write(2);
            for (int clip = 0; clip < 2; clip++)
            {
                // Clip index, frame count (4, then 3) and frame rate 10 follow; at 10 frames a
                // second those counts give the 0.4 s and 0.3 s lengths checked later.
                w.Write(clip); w.Write(4 - clip); w.Write(10); w.Write(4.0f * (clip + 1));
                // The root's keyframes start at clip * 4 in the seven matrices above: clip 0 uses
                // 0 to 3, and clip 1 uses 4 to 6.
                WriteJoint(w, 0, -1, Matrix.Identity, Matrix.Identity, clip * 4, 4 - clip);
                // The child has no keyframes. Traced from its inverse bind, the origin goes to (0,
                // -1, 0), the quarter turn makes it (1, 0, 0), the lift makes it (1, 1, 0), and a
                // root at (x, 0, 0) makes it (x + 1, 1, 0): the child position the tests expect.
                WriteJoint(w, 1, 0, Matrix.CreateRotationZ(MathHelper.ToRadians(90)) * Matrix.CreateTranslation(0, 1, 0), Matrix.CreateTranslation(0, -1, 0), 0, 0);
            }
        }

        static void WriteJoint(ContentWriter w, int index, int parent, Matrix initial, Matrix inverse_bind, int keyframe, int keyframes)
        {
            // Per joint: name, sid, the index twice and the parent (-1 for the root), then three
            // matrices and the keyframe start and count.
            w.Write("joint" + index); w.Write("sid" + index); w.Write(index); w.Write(index); w.Write(parent);
            w.Write(initial); w.Write(inverse_bind); w.Write(Matrix.Identity); w.Write(keyframe); w.Write(keyframes);
        }

        /// <summary>
        /// The start map: a group whose special object links Content\Models\walker (a dynamic skinned
        /// model: the skin above, a material and one triangle) and a point light, written in the order
        /// BrainSceneGroup.Read, BrainSceneObjectModel.Read and BrainSceneObjectPointLight.Read read them.
        /// </summary>
        static GameRun WalkerMap()
        {
            GameRun run = new GameRun();
            run.Add(@"Content\Maps\start", "BrainEngine.ContentReaders.SceneReader", w =>
            {
                w.Write(1); w.Write(false); w.Write(0); w.Write(0); w.Write(2);
                w.Write("TOKEN_BRAINSCENEOBJECTSPECIAL_BEGIN"); w.Write(1); w.Write(Matrix.Identity);
                w.Write("TOKEN_NAME_BEGIN"); w.Write("inst 'walker' 1"); w.Write("TOKEN_BRAINSCENEOBJECT_END"); w.Write("walker");
                // The light sits at y = 5, the centre that the oscillation test measures its sine
                // around.
                w.Write("TOKEN_BRAINSCENEOBJECT_POINTLIGHT_BEGIN"); w.Write(new Vector3(0, 5, 0)); w.Write(1f); w.Write(10f); w.Write(1f);
                w.Write((byte)255); w.Write((byte)255); w.Write((byte)255); w.Write("TOKEN_BRAINSCENEOBJECT_END"); w.Write("light");
            });
            run.Add(@"Content\Models\walker", "BrainEngine.ContentReaders.ModelReader", w =>
            {
                // The model is marked dynamic before its skin is written.
                w.Write("TOKEN_BRAINSCENEOBJECT_BEGIN"); w.Write("TOKEN_ISDYNAMIC_BEGIN"); w.Write(true); w.Write("TOKEN_BRAINSCENEOBJECT_END");
                WriteSkin(w);
                w.Write("TOKEN_GEOMETRYINFO_BEGIN"); w.Write("TOKEN_AABB_BEGIN");
                w.Write(new Vector3(1, 1, 1)); w.Write(new Vector3(-1, -1, -1)); w.Write("TOKEN_GEOMETRYINFO_END");
                w.Write("TOKEN_MATERIAL_LIST_BEGIN"); w.Write(1); w.Write("TOKEN_NAME_BEGIN"); w.Write("skin"); w.Write("TOKEN_BRAINMATERIAL_END");
                w.Write("TOKEN_GEOM_LIST_BEGIN"); w.Write(1); w.Write("TOKEN_GEOM3DSKIN_BEGIN"); w.Write("TOKEN_GEOM_BEGIN");
                w.Write("TOKEN_MATERIALREF_BEGIN"); w.Write("skin");
                w.Write("TOKEN_DRAWCALL_BEGIN"); foreach (int v in new[] { 0, 3, 0, 0, 1, 4, 0, 3 }) w.Write(v);
                w.Write("TOKEN_GEOM_END"); w.Write("TOKEN_GEOM3DSKIN_END");
                // Three 16-bit indices make the one triangle.
                w.Write("TOKEN_INDICES_BEGIN"); w.Write(3); w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)2);
                w.Write("TOKEN_VERTICES_SKINNED_BEGIN"); w.Write(3);
                // Each of the three vertices gets a position and then 56 bytes.
                for (int v = 0; v < 3; v++) { w.Write(new Vector3(v, 1 - v, 0)); w.Write(new byte[56]); }
                w.Write("TOKEN_BRAINSCENEOBJECTMODEL_END"); w.Write(Matrix.Identity);
            });
            return run;
        }

        static BrainSceneObjectModel Walker()
        {
            // Group 1 holds the start map's objects; the first model among them is the walker.
            return (BrainSceneObjectModel)MastersApplication.Singleton.Scene.Groups[1].GetAllSceneObjects().Find(o => o is BrainSceneObjectModel);
        }

        /// <summary>
        /// The palette the skinned shader got for the walker at the last frame drawn: 3 rows a joint,
        /// the translation in their fourth components.
        /// </summary>
        static Vector3[] Palette()
        {
            // Six rows are read, three per joint for the two joints. The translation is in W, so a
            // root at (2, 0, 0) gives rows[0].W = 2.
            Vector4[] rows = Walker().Geoms[0].FrameShader.Parameters["skinnedMatricesVS20"].GetValueVector4Array(6);
            return new Vector3[] { new Vector3(rows[0].W, rows[1].W, rows[2].W), new Vector3(rows[3].W, rows[4].W, rows[5].W) };
        }

        [Fact]
        public void SkinnedModelOfTheStartMapPlaysItsClipAndItsPaletteChangesWithTime()
        {
            using (GameRun run = WalkerMap())
            {
                // One palette is kept for each of frames 3 to 6.
                Vector3[][] palettes = new Vector3[4][];
                run.Play(frame =>
                {
                    // The game started the clip looping; asked again, it goes on.
                    if (frame == 2) Assert.Null(Walker().Animator.Play((SkinAnimationID)0, true));
                    if (frame > 2) palettes[frame - 3] = Palette();
                    // Each frame below 6 gets an empty line, so no key is held; null then stops
                    // the run.
                    return frame < 6 ? "" : null;
                });
                for (int i = 1; i < palettes.Length; i++)
                {
                    // The root moves along X as the clip plays, so consecutive frames must differ.
                    Assert.NotEqual(palettes[i - 1][0].X, palettes[i][0].X);
                    // The child follows its root: a quarter turn, one unit up, its inverse bind.
                    AssertNear(new Vector3(palettes[i][0].X + 1, 1, 0), palettes[i][1]);
                }
            }
        }

        [Fact]
        public void ClipPlayedOnceHandsOverToTheNext()
        {
            using (GameRun run = WalkerMap())
            {
                FixedSteps(run, frame =>
                {
                    SkinAnimator animator = Walker().Animator;
                    // Clip 1 lasts 0.2 s, 12 steps, before it is finished.
                    if (frame == 1) animator.PlayAnimationOnceAndThenNext((SkinAnimationID)1, (SkinAnimationID)0, true);
                    // Frame 11 is 10 steps (1/6 s) after the call, short of the 12 steps; frame 14
                    // is 13 steps after it, past them.
                    if (frame == 11) Assert.Equal(1, (int)animator.AnimationPlayingID);
                    if (frame == 14)
                    {
                        Assert.Equal(0, (int)animator.AnimationPlayingID);
                        Assert.True(animator.CurrentAnimation.Looping && !animator.CurrentAnimation.Paused);
                    }
                    return frame < 14;
                });
            }
        }

        [Fact]
        public void NextClipFadesInFromThePoseOfTheLast()
        {
            using (GameRun run = WalkerMap())
            {
                FixedSteps(run, frame =>
                {
                    if (frame == 1) Walker().PlayAnimationLoop((SkinAnimationID)0);
                    // Traced, the weight 7/60 is one 1/60 s step over a 1/7 s fade-in. Clip 1 then
                    // sits 1/6 of a frame in at 10 frames a second, so its root is at y = 1 + 1/6.
                    if (frame == 10) Walker().PlayAnimation((SkinAnimationID)1);
                    // One step later: clip 1 (root at y = 1 + 1/6) weighs 7/60 against clip 0 (y = 0).
                    if (frame == 11) Assert.Equal(7 / 60f * (1 + 1 / 6f), Palette()[0].Y, 3);
                    // At frame 30, 20 steps (1/3 s) after the switch, the fade is over and the
                    // root holds clip 1's last keyframe.
                    if (frame == 30) AssertNear(new Vector3(0, 3, 0), Palette()[0]);
                    return frame < 30;
                });
            }
        }

        [Fact]
        public void PointLightOscillatesUpAndDownAlongASine()
        {
            using (GameRun run = WalkerMap())
            {
                double start = 0;
                FixedSteps(run, frame =>
                {
                    // Index 0 of group 1's objects is the light; the preset is set again on every
                    // frame.
                    BrainSceneObjectPointLight light = (BrainSceneObjectPointLight)MastersApplication.Singleton.Scene.Groups[1].GetAllSceneObjects()[0];
                    light.AnimationPreset = PointLightAnimationPreset.OscillateUpDown;
                    // The phase is recovered from the height the light already has, so the sine
                    // can be followed from there.
                    if (frame == 1) start = Math.Asin(light.Position.Y - 5);
                    // 60 degrees a second, one degree a step, one unit high.
                    Assert.Equal(5 + Math.Sin(start + MathHelper.ToRadians(frame - 1)), light.Position.Y, 1e-4);
                    return frame < 120;
                });
            }
        }

        /// <summary>
        /// Plays the game single-threaded in steps of 1/60 s after the first frame.
        /// </summary>
        static void FixedSteps(GameRun run, Func<int, bool> frame)
        {
            run.Play(n =>
            {
                // The fixed step is set again before each frame's callback, then the callback's
                // true or false becomes an empty line or null.
                MastersApplication.Singleton.IsFixedTimeStep = true;
                return frame(n) ? "" : null;
            }, false);
        }

        [Fact]
        public void SinusAnimator2PointsRisesToItsPeakAndBack()
        {
            // The expected values show a speed of 90 degrees a second and an amplitude of 2. After
            // the first half second the angle is 45, giving 2 sin 45 ≈ 1.414.
            SinusAnimator2Points animator = new SinusAnimator2Points(90, 0, 1, 2);
            animator.Play();
            float[] values = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // The speed is reversed from the third step. The second step holds at the peak of
                // 2; then a second at -90 takes the angle from 90 to 0 (value 0), and another
                // takes it to -90 (value -2).
                if (i == 2) animator.Speed = -90;
                animator.Update(Seconds(i == 0 ? 0.5 : 1));
                values[i] = animator.AnimatedValue;
            }
            // 45 degrees, then held at 90, then back 90 degrees to 0, then 90 down.
            Assert.Equal(new float[] { 2 * (float)Math.Sin(Math.PI / 4), 2, 0, -2 }, values, new Near());
            // The last step moves the value from 0 to -2.
            Assert.Equal(-2, animator.AnimatedValueDifference, 4);
        }

        [Fact]
        public void SinusAnimatorWithLimitsGivesItsDifferenceInTheirUnits()
        {
            // Limits 0 to 10 map sine's -1 to 1 as 5 + 5 sin. One second at 90 degrees a second
            // moves the value from 5 to 10, a difference of 5.
            SinusAnimator animator = new SinusAnimator(90) { Limits = new MinMaxVar<float>(0, 10) };
            animator.Play();
            animator.Update(Seconds(1));
            // From sin 0 (the middle, 5) to sin 90 (the top, 10).
            Assert.Equal(new float[] { 5, 10, 5 }, new[] { animator.LastAnimatedValue, animator.AnimatedValue, animator.AnimatedValueDifference }, new Near());
        }

        [Fact]
        public void LinearAnimatorBouncesBetweenItsLimits()
        {
            // Traced, each 0.3 s step at speed 2 moves the value by 0.6. From 0.6 it would reach
            // 1.2, so it stops at 1; it then falls to 0.4, stops at 0 instead of -0.2, and rises
            // to 0.6.
            LinearAnimator animator = new LinearAnimator(0, 1, 2);
            float[] values = new float[5];
            for (int i = 0; i < 5; i++)
            {
                animator.Update(Seconds(0.3));
                values[i] = animator.Value;
            }
            Assert.Equal(new float[] { 0.6f, 1, 0.4f, 0, 0.6f }, values, new Near());
        }

        /// <summary>
        /// Clip 0's root is at x = frame position, at 10 frames a second times speed. At speed 1
        /// for 0.15 s it is at frame 1.5. At speed 2 for 0.15 s it reaches frame 3, the last, and a
        /// clip played once stops there. Looping for 0.35 s gives frame 3.5, halfway from frame 3
        /// (x = 3) back to frame 0 (x = 0), so x = 1.5. At speed 0.5 for 0.9 s it reaches frame
        /// 4.5, which wraps to 0.5.
        /// </summary>
        [Theory]
        [InlineData(false, 1f, 0.15f, 1.5f, false)]
        [InlineData(false, 0.5f, 0.2f, 1f, false)]
        [InlineData(false, 2f, 0.15f, 3f, true)]
        [InlineData(false, 1f, 0.35f, 3f, true)]
        [InlineData(true, 1f, 0.35f, 1.5f, false)]
        [InlineData(true, 1f, 0.45f, 0.5f, false)]
        [InlineData(true, 0.5f, 0.9f, 0.5f, false)]
        public void ClipBlendsItsFramesLoopsOrStopsAtItsEnd(bool loop, float speed, float seconds, float x, bool finished)
        {
            SkinAnimator animator = ReadWalker().Animator;
            // Clip 0 is the slot an animator starts on; its own Play starts it at frame 0.
            animator.Animators[0].Play(false, loop);
            animator.SetAnimationSpeed((SkinAnimationID)0, speed);
            // A step of 1/7 s or more ends the fade-in from the pose before.
            animator.UpdateAnimation(Seconds(seconds));
            // UpdateSkin, given a zero step, follows UpdateAnimation, and only then are
            // FinalMatrices read.
            animator.UpdateSkin(Seconds(0));
            AssertNear(new Vector3(x, 0, 0), animator.FinalMatrices[0].Translation);
            // The child is expected at x + 1, by the trace under WriteSkin.
            AssertNear(new Vector3(x + 1, 1, 0), animator.FinalMatrices[1].Translation);
            Assert.Equal(finished, animator.CurrentAnimation.Finished);
        }

        [Fact]
        public void ClipLengthInSecondsAndReadinessToFadeOut()
        {
            SkinAnimator animator = ReadWalker().Animator;
            // 4 and 3 frames at 10 a second; the unknown slot 5 has length 0 and counts as ready
            // to fade out.
            Assert.Equal(0.4f, animator.GetAnimationLengthInSeconds((SkinAnimationID)0));
            Assert.Equal(0.3f, animator.GetAnimationLengthInSeconds((SkinAnimationID)1));
            Assert.Equal(0, animator.GetAnimationLengthInSeconds((SkinAnimationID)5));
            Assert.True(animator.IsAnimationReadyToFadeOut((SkinAnimationID)5));
            // Clip 0 looks 2 frames ahead (8 / BlendOut 4): ready from frame 1, two before its last.
            animator.Play((SkinAnimationID)0, false);
            // Each 0.05 s step is half a frame: after the first the clip is at frame 0.5, after
            // the second at frame 1.
            animator.UpdateAnimation(Seconds(0.05));
            Assert.False(animator.IsAnimationReadyToFadeOut((SkinAnimationID)0));
            animator.UpdateAnimation(Seconds(0.05));
            Assert.True(animator.IsAnimationReadyToFadeOut((SkinAnimationID)0));
        }

        /// <summary>
        /// The added clip plays from its slot, and a copy made while it plays goes on with it.
        /// </summary>
        [Fact]
        public void AddedAnimationPlaysFromItsSlotAndACopyGoesOnWithIt()
        {
            BrainSceneObjectModel walker = ReadWalker();
            SkinAnimator animator = walker.Animator;
            // Slot 7 gets a new Animator over clip 1's data, so its length is clip 1's 0.3 s.
            animator.AddAnimation(new Animator(walker.Skin, walker.Skin.Animations[1]), (SkinAnimationID)7);
            Assert.Equal(0.3f, animator.GetAnimationLengthInSeconds((SkinAnimationID)7));
            animator.Play((SkinAnimationID)7, false);
            // The copy is made here, after Play and before either update. Each then moves 1.5
            // frames into clip 1, to y = 1 + 1.5 = 2.5.
            foreach (SkinAnimator playing in new SkinAnimator[] { animator, new SkinAnimator(animator) })
            {
                playing.UpdateAnimation(Seconds(0.15));
                playing.UpdateSkin(Seconds(0));
                Assert.Equal(7, (int)playing.AnimationPlayingID);
                AssertNear(new Vector3(0, 2.5f, 0), playing.FinalMatrices[0].Translation);
            }
        }

        [Fact]
        public void JointMatricesAndPositionsComeFromTheAnimationAlone()
        {
            SkinAnimator animator = ReadWalker().Animator;
            animator.Play((SkinAnimationID)0, false);
            animator.UpdateAnimation(Seconds(0.15));
            animator.UpdateSkin(Seconds(0));
            // Before the inverse bind: the child a quarter turned at (1.5, 1, 0).
            Matrix child = Matrix.CreateRotationZ(MathHelper.ToRadians(90)) * Matrix.CreateTranslation(1.5f, 1, 0);
            Vector3 point = new Vector3(1, 2, 3);
            // A point off the origin checks the rotation as well as the translation. Both
            // overloads give the joint before its inverse bind: the root's 1.5 plus the child's
            // offset of one up.
            AssertNear(Vector3.Transform(point, child), Vector3.Transform(point, animator.GetMatrixFromJoint(1)));
            AssertNear(Vector3.Transform(point, child), Vector3.Transform(point, animator.GetMatrixFromJoint((JointType)1).Value));
            // A joint index the skin lacks gives the identity.
            Assert.Equal(Matrix.Identity, animator.GetMatrixFromJoint((JointType)9).Value);
            // JointPositions hold each joint's translation turned by ColladaModelRotation.
            AssertNear(Vector3.Transform(child.Translation, BrainSceneObjectModel.ColladaModelRotation), animator.JointPositions[1]);
        }

        /// <summary>
        /// The walker's skin alone, read through ModelReader and BrainSceneObjectModel.Read.
        /// </summary>
        static BrainSceneObjectModel ReadWalker()
        {
            MemoryStream xnb = new MemoryStream();
            // Only the skin and the end of the model are written, without the header, material or
            // geometry that the map's model has.
            ContentWriter.WriteXnb(xnb, "BrainEngine.ContentReaders.ModelReader", w =>
            {
                WriteSkin(w);
                w.Write("TOKEN_BRAINSCENEOBJECTMODEL_END"); w.Write(Matrix.Identity);
            });
            // Any asset name opens the same bytes; "walker" is only the name passed to Load.
            return new MemoryContent(xnb.ToArray()).Load<BrainSceneObjectModel>("walker");
        }

        sealed class MemoryContent : ContentManager
        {
            readonly byte[] m_Xnb;
            public MemoryContent(byte[] xnb) : base(new GameServiceContainer()) { m_Xnb = xnb; }
            /// <summary>
            /// A new stream starting at byte 0 is returned on each open.
            /// </summary>
            protected override Stream OpenStream(string assetName) { return new MemoryStream(m_Xnb); }
        }

        static BrainTime Seconds(double seconds)
        {
            // Only the elapsed time is set; it is all the animators here are given.
            return new BrainTime() { ElapsedGameTime = TimeSpan.FromSeconds(seconds) };
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        sealed class Near : System.Collections.Generic.IEqualityComparer<float>
        {
            public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-4f; }
            /// <summary>
            /// A constant hash keeps floats that Equals calls equal from ever hashing apart.
            /// </summary>
            public int GetHashCode(float a) { return 0; }
        }
    }
}
