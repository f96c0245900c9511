namespace BrainEngine.Interface.Controls
{
    public enum Textures2D
    {
        Normal,
        Highlight,
        Down
    }
}
