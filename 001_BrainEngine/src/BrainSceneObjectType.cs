using System;

namespace BrainEngine
{
    public enum BrainSceneObjectType
    {
        Model,
        PointLight,
        Special,
        Billboard,
        Water,
        ParticleEffect
    }

    /// <summary>
    /// Read from content as an Int32.
    /// </summary>
    public enum BrainSceneObjectSpecialType
    {
        /// <summary>
        /// Values follow order: SnowTree1 is 0, GenericInstance 1; reordering changes stored
        /// content.
        /// </summary>
        SnowTree1,
        GenericInstance
    }

    [Flags]
    public enum BrainSceneObjectFX
    {
        Highlight = 1,
        Hue = 2
    }
}
