namespace BrainEngine.BrainGraphics
{
    public enum GeomType
    {
        Standard,
        Skinned,
        Billboard,
        Particle,
        Terrain
    }

    /// <summary>
    /// Read from content as an Int32.
    /// </summary>
    public enum GeomDrawType
    {
        Indexed,
        IndexedMemory,
        Standard,
        StandardMemory
    }
}
