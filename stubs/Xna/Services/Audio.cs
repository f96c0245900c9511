// Stand-in for XNA Game Studio 3.1: audio. The engine imports the namespace and uses nothing from
// it; this empty class only makes the namespace exist.
namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        SoundEffect() { }
    }
}
