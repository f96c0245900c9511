namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Read from content as a number.
    /// </summary>
    public enum BrainEmitterSpawnType
    {
        Circle,
        Box,
        Body,
        Floor,
        Point
    }
}
