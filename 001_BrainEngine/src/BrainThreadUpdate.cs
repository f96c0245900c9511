namespace BrainEngine
{
    public delegate void BrainThreadUpdate(BrainTime time);
}
