namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Indexes the 18 animation slots of a skin.
    /// </summary>
    public enum SkinAnimationID
    {
        Animation0,
        Animation1,
        Animation2,
        Animation3,
        Animation4,
        Animation5,
        Animation6,
        Animation7,
        Animation8,
        Animation9,
        Animation10,
        Animation11,
        Animation12,
        Animation13,
        Animation14,
        Animation15,
        Animation16,
        Animation17
    }
}
