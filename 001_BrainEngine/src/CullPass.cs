namespace BrainEngine
{
    public enum CullPass
    {
        Scene,
        Shadow
    }
}
