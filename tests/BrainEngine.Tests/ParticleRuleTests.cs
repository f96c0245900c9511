using System;
using System.Collections.Generic;
using BrainEngine.BrainParticleSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrainEngine.Tests
{
    public class ParticleRuleTests
    {
        public ParticleRuleTests()
        {
            // Initialize runs only while the randomizer is still null, so a later test keeps the
            // random generator and particle pool that an earlier one set up.
            if (BrainRoot.Randomizer == null)
                BrainRoot.Initialize(AppContext.BaseDirectory);
        }

        [Theory]
        [InlineData(BrainEmitterSpawnType.Circle)]
        [InlineData(BrainEmitterSpawnType.Box)]
        [InlineData(BrainEmitterSpawnType.Body)]
        [InlineData(BrainEmitterSpawnType.Floor)]
        [InlineData(BrainEmitterSpawnType.Point)]
        public void SpawnShapePlacesParticlesInsideIt(BrainEmitterSpawnType type)
        {
            BrainParticleEmitter emitter = new BrainParticleEmitter(new BrainSceneObjectParticleEffect());
            BrainEmitterProperties p = emitter.Properties;
            p.SpawnType = type;
            p.InnerLength = 2; p.OuterLength = 5; p.InnerWidth = 4; p.OuterWidth = 10;
            emitter.Position = new Vector3(7, 0, 0);
            Vector3[] body = { new Vector3(1, 2, 3), new Vector3(4, 5, 6) };
            emitter.Spawner.SkeletonBody = body;
            // The floor delegate is static, so the finally block clears it. It puts the particle
            // at center plus radius, so the expected (12,0,0) means the emitter's position 7 was
            // passed as the center and the outer length 5 as the radius.
            BrainParticleSpawner.DelegateGetFloorPosition = (ref Vector3 position, ref Vector3 normal, Vector3 center, float radius) => position = center + new Vector3(radius, 0, 0);
            try
            {
                // Spawn places are random, so many draws are checked against each shape's bounds.
                for (int i = 0; i < 200; i++)
                {
                    BrainSingleParticle particle = new BrainSingleParticle();
                    emitter.Spawner.SetParticleSpawnParameters(particle);
                    Vector3 s = particle.StartPosition;
                    switch (type)
                    {
                        case BrainEmitterSpawnType.Circle:
                            Assert.Equal(0f, s.Y);
                            // Inner length 2 and outer length 5 bound the radius in the XZ plane.
                            // The small margin allows for float rounding at the inner edge.
                            Assert.InRange(Math.Sqrt(s.X * s.X + s.Z * s.Z), 2 - 1e-4, 5);
                            break;
                        case BrainEmitterSpawnType.Box:
                            Assert.Equal(0f, s.Y);
                            // The start position does not include the emitter's (7,0,0), so these
                            // bounds are local to the emitter.
                            Assert.InRange(s.X, -1, 5);
                            Assert.InRange(s.Z, -0.5f, 2.5f);
                            break;
                        case BrainEmitterSpawnType.Body:
                            Assert.Contains(s, body);
                            break;
                        case BrainEmitterSpawnType.Floor:
                            Assert.Equal(new Vector3(12, 0, 0), s);
                            break;
                        default:
                            Assert.Equal(Vector3.Zero, s);
                            break;
                    }
                }
            }
            finally
            {
                BrainParticleSpawner.DelegateGetFloorPosition = null;
            }
        }

        [Fact]
        public void SpinStartAloneGivesTheParticleItsSpin()
        {
            BrainParticleEmitter emitter = new BrainParticleEmitter(new BrainSceneObjectParticleEffect());
            emitter.ParticleProperties.SpinStart = 90;
            emitter.ParticleProperties.SpinVariation = 0;
            BrainSingleParticle particle = new BrainSingleParticle();
            emitter.Spawner.SetParticleSpawnParameters(particle);
            // With no variation, both the start spin and the current spin take SpinStart.
            Assert.Equal(new[] { 90f, 90f }, new[] { particle.StartSpinInDegrees, particle.SpinInDegrees });
        }

        // The default alpha curve fades in over the first fifth of a life and out over the last.
        [Theory]
        [InlineData(0f, 0f)]
        [InlineData(0.2f, 127.5f)]
        [InlineData(1f, 255f)]
        [InlineData(1.9f, 63.75f)]
        [InlineData(2f, 0f)]
        public void AlphaCurveBlendsTheKeysAroundTheAge(float age, float alpha)
        {
            // Worked numbers with a life of 2: age 0.2 is a tenth of the life, halfway through the
            // fade-in, which gives 127.5. Age 1.9 is 0.95 of the life, a quarter of the way from
            // the end, which gives 63.75.
            Assert.Equal(alpha, new AlphaOverLifeCurve().GetValueAt(age, 2f), 3);
        }

        [Fact]
        public void CurvesSortTheirKeysAndKeepToTheLife()
        {
            SpeedOverLifeCurve speed = new SpeedOverLifeCurve();
            speed.Add(0.75f, 5f);
            speed.Add(0.25f, 3f);
            Assert.Equal(new[] { 0f, 0.25f, 0.75f, 1f }, speed.Times);
            // Age 1 of a life of 2 is halfway, between the keys 3 and 5, so the speed is 4.
            Assert.Equal(4f, speed.GetValueAt(1f, 2f), 3);
            // Past the life the speed curve gives 1, while the alpha curve below throws.
            Assert.Equal(1f, speed.GetValueAt(9f, 2f));

            ColorOverLifeCurve color = new ColorOverLifeCurve();
            color.SetValues(new float[] { 0, 1 }, new Color[] { new Color(0, 100, 200, 0), new Color(200, 100, 0, 0) });
            // Red and blue blend halfway to 100. The keys' alpha of 0 is not used: the result has
            // alpha 255.
            Assert.Equal(new Color(100, 100, 100, 255), color.GetValueAt(1f, 2f));

            // A time that is no key leaves the keys as they are.
            speed.Remove(0.5f);
            Assert.Equal(new[] { 0f, 0.25f, 0.75f, 1f }, speed.Times);

            Assert.ThrowsAny<Exception>(() => new AlphaOverLifeCurve().GetValueAt(3f, 2f));
            // A key time below zero is rejected.
            Assert.ThrowsAny<Exception>(() => speed.Add(-0.5f, 1f));
        }

        [Fact]
        public void DelayHoldsSpawningAndAgeingUntilItRunsOut()
        {
            BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple();
            BrainParticleEmitter emitter = effect.Emitters[0];
            emitter.Properties.SpawnRate = 100;
            emitter.Properties.Delay = 0.5f;
            // Spawning takes particles from the shared pool, so the pool's count shows how many
            // are alive.
            int pool = BrainSingleParticle.ParticlePool.Count;

            effect.Play();
            ParticleTests.Step(effect, 0.25);
            ParticleTests.Step(effect, 0.25);
            // Two steps of 0.25 use up the 0.5 delay. Nothing is spawned and the age stays at 0.
            Assert.Equal(new object[] { pool, 0f }, new object[] { BrainSingleParticle.ParticlePool.Count, emitter.Age });

            ParticleTests.Step(effect, 0.25);
            // 100 a second for 0.25 s takes 25 from the pool. The age starts counting only after
            // the delay.
            Assert.Equal(new object[] { pool - 25, 0.25f }, new object[] { BrainSingleParticle.ParticlePool.Count, emitter.Age });
            effect.Stop();
        }

        [Fact]
        public void EmittersTakeWhatThePoolHoldsAndHandItBack()
        {
            // The pool is static, so it is saved here and restored in the finally block.
            List<BrainSingleParticle> saved = new List<BrainSingleParticle>(BrainSingleParticle.ParticlePool);
            try
            {
                // Only three particles remain, fewer than the burst of 5 asks for.
                BrainSingleParticle.ParticlePool.RemoveRange(3, BrainSingleParticle.ParticlePool.Count - 3);
                List<BrainSingleParticle> three = new List<BrainSingleParticle>(BrainSingleParticle.ParticlePool);
                BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple();
                BrainParticleEmitter burst = effect.Emitters[0];
                burst.Properties.EmitterType = EmitterType.Explosion;
                burst.Properties.SpawnRate = 5;

                burst.Play();
                Assert.Empty(BrainSingleParticle.ParticlePool);
                // A second Play on an empty pool neither throws nor spawns more.
                burst.Play();
                Assert.Empty(BrainSingleParticle.ParticlePool);
                Assert.True(burst.HasAliveParticles);

                // Stop hands back exactly the three particles that were taken.
                burst.Stop();
                Assert.Equal(3, BrainSingleParticle.ParticlePool.Count);
                Assert.All(three, particle => Assert.Contains(particle, BrainSingleParticle.ParticlePool));
            }
            finally
            {
                BrainSingleParticle.ParticlePool.Clear();
                BrainSingleParticle.ParticlePool.AddRange(saved);
            }
        }

        [Fact]
        public void CulledEffectSpawnsNothingUntilItIsInView()
        {
            // The camera sits at z 10 looking at the origin with a far plane of 20, so z -30 is
            // out of view and the origin is in view.
            BrainFrustum frustum = new BrainFrustum(Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up) * Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), 1, 1, 20));
            BrainSceneObjectParticleEffect effect = BrainSceneObjectParticleEffect.CreateSimple();
            effect.Emitters[0].Properties.SpawnRate = 100;
            effect.SetWorldMatrix(Matrix.CreateTranslation(0, 0, -30));
            int pool = BrainSingleParticle.ParticlePool.Count;

            effect.Cull(ref frustum, CullPass.Scene);
            Assert.True(effect.Culled && effect.Emitters[0].Culled);
            // Even a radius of 20 does not bring the effect at z -30 into view.
            Assert.False(effect.CullTest(ref frustum, 20f));
            effect.Play();
            ParticleTests.Step(effect, 0.5);
            Assert.Equal(pool, BrainSingleParticle.ParticlePool.Count);

            effect.SetWorldMatrix(Matrix.Identity);
            effect.Cull(ref frustum, CullPass.Scene);
            ParticleTests.Step(effect, 0.5);
            // 100 a second for 0.5 s spawns 50, only after the effect is back in view.
            Assert.Equal(pool - 50, BrainSingleParticle.ParticlePool.Count);
            effect.Stop();
        }
    }
}
