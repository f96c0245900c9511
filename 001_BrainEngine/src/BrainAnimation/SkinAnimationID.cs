namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Indexes the 18 animation slots of a skin; the code names no slot, it casts them to and from int.
    /// </summary>
    public enum SkinAnimationID
    {
    }
}
