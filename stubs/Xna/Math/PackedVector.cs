// Stand-in for XNA Game Studio 3.1: math (Graphics.PackedVector).
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public interface IPackedVector<TPacked>
    {
        TPacked PackedValue { get; set; }
    }
}
