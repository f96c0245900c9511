// Stand-in for XNA Game Studio 3.1: storage. The engine imports the namespace and uses nothing from
// it; this empty class only makes the namespace exist.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        StorageDevice() { }
    }
}
