namespace BrainEngine.Physics
{
    public enum GeometryType
    {
    }
}
