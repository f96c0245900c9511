/*
 * An abstract particle emitter that is a Geom reporting GeomType.Particle. Subclasses set the
 * read-only emitter state and report live particles. The copy constructor delegates to Geom's
 * clone constructor.
 */
using System;
using Microsoft.Xna.Framework;
using BrainEngine.BrainGraphics;
using Microsoft.Xna.Framework.Content;
using BrainEngine.BrainGraphics.Lighting;
using BrainEngine.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine
{
    public abstract class BrainParticleEmitterBase : Geom
    {
        protected BrainEmitterState mState;
        public BrainEmitterState State
        {
            get { return mState; }
        }

        public BrainParticleEmitterBase() { }

        public BrainParticleEmitterBase(BrainParticleEmitterBase copy)
            : base(copy)
        {
        }

        public override GeomType GeomType
        {
            get
            {
                return GeomType.Particle;
            }
        }

        public abstract bool HasAliveParticles {get;}

        /// <summary>
        /// Particle overload; callers pass a running particle counter by reference so each emitter
        /// updates it.
        /// </summary>
        internal abstract void FillRenderBuffer(BrainParticleRawRenderData c, Int32 buffer_index, ref Int32 particle_counter);


    }
}
