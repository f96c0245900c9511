/*
 * An empty marker interface: implementing it requires no members.
 */
namespace BrainEngine.BrainGraphics
{
    public interface IBrainRenderDataStructure
    {
    }
}
