namespace BrainEngine
{
    /// <summary>
    /// A named layer a camera belongs to. BrainRoot keeps one per name.
    /// </summary>
    public class BrainLayer
    {
        public string Name;

        public BrainLayer(string name)
        {
            Name = name;
        }
    }
}
