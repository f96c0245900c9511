/*
 * Content reader that builds a fresh BrainScene and lets the scene read its own data from the
 * content stream, ignoring any existing instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.ContentReaders
{
    public class SceneReader : ContentTypeReader<BrainScene>
    {
        protected override BrainScene Read(ContentReader input, BrainScene existingInstance)
        {
            BrainScene scene = new BrainScene();
            scene.Read(input);
            return scene;
        }
    }
}
