namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Read from content as an Int32; the code names no joint type.
    /// </summary>
    public enum JointType
    {
    }
}
