namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Read from content as a number.
    /// </summary>
    public enum ScreenAlignmentType
    {
        View,
        XPlane,
        YPlane,
        ZPlane,
        XZPlane
    }
}
