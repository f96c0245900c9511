// Stand-in for XNA Game Studio 3.1: game (PlayerIndex).
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}
