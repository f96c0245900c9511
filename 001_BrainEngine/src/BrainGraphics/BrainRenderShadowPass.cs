/*
 * Two shadow passes: StandardGeometry is 0 and SkinnedGeometry is 1.
 */
namespace BrainEngine.BrainGraphics
{
    public enum BrainRenderShadowPass
    {
        StandardGeometry,
        SkinnedGeometry
    }
}
