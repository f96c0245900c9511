/*
 * Builds a new scene group with no owning scene and has it read itself from the content stream;
 * any existing instance is ignored.
 */
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.ContentReaders
{
    public class SceneGroupReader :
        ContentTypeReader<BrainSceneGroup>
    {
        protected override BrainSceneGroup Read(ContentReader input, BrainSceneGroup existingInstance)
        {
            BrainSceneGroup temp = new BrainSceneGroup((BrainScene)null);

            temp.Read(input);

            return temp;
        }
    }
}
