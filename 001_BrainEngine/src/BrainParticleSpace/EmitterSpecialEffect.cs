namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Read from content as a number.
    /// </summary>
    public enum EmitterSpecialEffect
    {
        None,
        HeatHaze
    }
}
