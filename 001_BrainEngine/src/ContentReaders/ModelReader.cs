/*
 * Content reader for BrainSceneObjectModel. When an existing instance is passed in, it returns a
 * new model built from that instance and reads nothing from the input. Otherwise it creates an
 * empty model and lets the model read its own data from the stream.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;



namespace BrainEngine.ContentReaders
{
    public class ModelReader : ContentTypeReader<BrainSceneObjectModel>
    {
        protected override BrainSceneObjectModel Read(ContentReader input, BrainSceneObjectModel existingInstance)
        {
            BrainSceneObjectModel brainModel;
            if (existingInstance != null)
            {
                brainModel = new BrainSceneObjectModel(existingInstance);
                return brainModel;
            }
            else
            {
                brainModel = new BrainSceneObjectModel();
                brainModel.Read(input);
                return brainModel;
            }
        }
    }
}
