namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// One value per shader; the name is the asset name under Content\Shaders. EffectManager
    /// loads from 1 up to Count, so None is never loaded. The order groups the shaders:
    /// Default_Highlight up to BillboardEffectSinglePass are the 3D shaders and DefaultSkinned
    /// through Skinned_Bloom_Specular the skinned ones.
    /// </summary>
    public enum ShaderList
    {
        None,

        // 3D
        Default_Highlight,
        Default,
        Default_A,
        Default_AB,
        Default_AB_Normal,
        Default_AB_Specular,
        Default_AB_Normal_Specular,
        Default_Bloom,
        DefaultTerrain_A,
        DefaultTerrain_AB,
        DefaultTerrain_AB_Normal,
        BillboardEffectSinglePass,

        // skinned
        DefaultSkinned,
        DefaultSkinned_A,
        DefaultSkinned_AB,
        Skinned_Highlight,
        Skinned_Hue,
        Skinned_Bloom,
        Skinned_Bloom_Specular,

        // particles
        ParticleEffectBloom,
        HeatHazeEffect,

        // others
        Geometry3D_NoLights,
        SimpleTexturedQuad,
        PPSkyBox,
        ShadowMapsPSSM,
        ShadowMapsPSSMScene2Splits,
        ShadowMapsPSSMScene2SplitsSoft,
        GaussianBlur,
        BloomExtract,
        BloomCombine,
        MotionBlur,
        TwoD,
        Pixel2DFX,

        Count
    }
}
