namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// One value per shader parameter the engine binds; the name is the parameter name, case
    /// included. BrainEffect groups by order: values above 1 and below ObjectWorldMatrix are
    /// geometry semantics, values above ObjectWorldMatrix + 1 and below Light0 are material
    /// semantics. The frame constants (set by name each frame) lie outside both groups.
    /// </summary>
    public enum BrainEffectSemanticID
    {
        Unknown,
        ViewProjectionMatrix,

        // geometry
        WorldMatrix,
        GeomColor,
        HighlightColorAlpha,
        HueColor,
        skinnedMatricesVS20,
        OmniLightPositionSingle,
        OmniLightColorSingle,
        OmniLightRangeSingle,
        POLightIndexer,
        ViewVectorUp,
        ViewVectorRight,
        ScreenAlignedParticles,
        Intensity,
        UVScrolling,

        ObjectWorldMatrix,
        ViewMatrix,

        // material
        DiffuseTexture,
        SpecularTexture,
        NormalTexture,
        TerrainDiffuseTexture0,
        TerrainDiffuseTexture1,
        TerrainDiffuseTexture2,
        TerrainDiffuseTexture3,
        TerrainNormalTexture0,
        TerrainNormalTexture1,
        TerrainNormalTexture2,
        TerrainNormalTexture3,
        TerrainDiffuseAlphaLayer,
        ParticleFrameBufferTexture,

        Light0,

        Count
    }
}
