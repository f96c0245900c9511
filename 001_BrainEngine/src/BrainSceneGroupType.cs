namespace BrainEngine
{
    public enum BrainSceneGroupType
    {
        Default,
        Terrain
    }
}
