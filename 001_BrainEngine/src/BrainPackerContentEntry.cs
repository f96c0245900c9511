namespace BrainEngine
{
    public struct BrainPackerContentEntry
    {
        public string Name;
        public int DataIndex;
        public int DataLength;
    }
}
