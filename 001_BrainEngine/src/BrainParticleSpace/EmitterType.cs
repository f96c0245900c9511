namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Read from content as an Int32.
    /// </summary>
    public enum EmitterType
    {
        Default,
        Explosion,
        SingleParticle
    }
}
