/*
 * Declares an internal class in the root engine namespace with no members.
 */
namespace BrainEngine
{
    internal class VarianceShadowMap
    {
    }
}
