/*
 * A single fog choice, Linear, which is also the default value 0.
 */
namespace BrainEngine.BrainGraphics
{
    public enum FogAlgorithm
    {
        Linear
    }
}
