/*
 * Plain record of one particle's transform, motion, size, age and colour, plus a shared static
 * pool that InitializeParticlePool fills.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace BrainEngine.BrainParticleSpace
{
    public class BrainSingleParticle
    {
        /// <summary>
        /// MaxParticles is a const, so the capacity is 7000 even though it is declared below; the
        /// list stays empty until InitializeParticlePool runs.
        /// </summary>
        public static List<BrainSingleParticle> ParticlePool = 
            new List<BrainSingleParticle>(MaxParticles);
        public const int MaxParticles = 7000;
        public Matrix Matrix;
        public float SpawnWeight;
        public float Weight;
        public float SpinInDegrees;
        public float StartSpinInDegrees;
        public float StartYawAngle;
        public float StartPitchAngle;
        public float StartMotionRandomAngle;
        public float MotionRandomAngle;
        public float m_MotionRandomTimer = .3f;
        public Vector3 Position;
        public Vector3 StartPosition;
        public Vector3 Direction;
        public float Speed;
        public float StartSpeed;
        public float Radius;
        public float StartWidth;
        public float Width;
        public float StartHeight;
        public float Height;
        public float Age;
        public float MaxAge;
        public float Alpha;
        public Microsoft.Xna.Framework.Graphics.Color Color;
        public Vector2 FramebufferOffset;

        public Vector3 helperPosition;
        /// <summary>
        /// Adds MaxParticles particles to the pool; each further call adds another MaxParticles.
        /// </summary>
        public static void InitializeParticlePool()
        {
            for (int i = 0; i < MaxParticles; i++)
            {
                ParticlePool.Add(new BrainSingleParticle());
            }
        }
        /// <summary>
        /// True once Age reaches MaxAge; a new particle has both at 0, so it counts as dead until
        /// MaxAge is set above 0.
        /// </summary>
        public bool Dead
        {
            get
            {
                if (Age >= MaxAge)
                    return true;
                return false;
            }
        }
    }
}
