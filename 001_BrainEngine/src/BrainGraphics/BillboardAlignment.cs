/*
 * Four billboard alignment choices, numbered 0 to 3 in declaration order.
 */
namespace BrainEngine.BrainGraphics
{
    public enum BillboardAlignment
    {
        Center,
        TopLeft,
        YAxisOriented,
        XZAxis
    }
}
