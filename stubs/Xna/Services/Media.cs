// Stand-in for XNA Game Studio 3.1: media. The engine imports the namespace and uses nothing from
// it; this empty class only makes the namespace exist.
namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
    }
}
