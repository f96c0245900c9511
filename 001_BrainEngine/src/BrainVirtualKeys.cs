namespace BrainEngine
{
    /// <summary>
    /// Windows virtual-key codes.
    /// </summary>
    public enum BrainVirtualKeys
    {
        LeftButton = 1,
        Back = 8,
        Space = 32,
        A = 65,
        D = 68,
        S = 83,
        W = 87
    }
}
