/*
 * Two kinds of 2D item: Quad is 0 and Text is 1.
 */
namespace BrainEngine.BrainGraphics
{
    public enum Brain2DType
    {
        Quad,
        Text
    }
}
