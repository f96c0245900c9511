namespace BrainEngine
{
    public enum ShadowQuality
    {
        /// <summary>
        /// None is 0, so a field left at its default means no shadows.
        /// </summary>
        None,
        Bit16,
        Bit32,
        Bit16Soft,
        Bit32Soft
    }

    public enum ShaderQuality
    {
        Low,
        Medium,
        High
    }

    public enum EngineLightingType
    {
        Standard,
        LowDynamicRange,
        HighDynamicRange
    }

    public enum TextureQuality
    {
        Low,
        Medium,
        High
    }

    public enum EngineSettingsPlatform
    {
        Windows,
        Xbox360
    }
}
