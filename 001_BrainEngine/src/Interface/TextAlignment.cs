namespace BrainEngine.Interface
{
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum TextVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
