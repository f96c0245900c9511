/*
 * Content reader that builds a BrainSceneObjectParticleEffect by letting a new instance read its
 * own data from the stream.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace BrainEngine.ContentReaders
{
    public class ParticleEffectReader : ContentTypeReader<BrainSceneObjectParticleEffect>
    {
        /// <summary>
        /// existingInstance is not reused; every load returns a new object.
        /// </summary>
        protected override BrainSceneObjectParticleEffect Read(ContentReader input, BrainSceneObjectParticleEffect existingInstance)
        {
            BrainSceneObjectParticleEffect particle_effect = new BrainSceneObjectParticleEffect();
            particle_effect.Read(input);
            return particle_effect;
        }
    }
}
