namespace BrainEngine.BrainGraphics.LDR
{
    /// <summary>
    /// One bloom preset. Threshold is the brightness (0 to 1) above which a pixel blooms; blur
    /// amount is the deviation of the blur; the intensities scale the bloom and the scene, and the
    /// saturations their colour (0 grey, 1 unchanged) before the two are added.
    /// </summary>
    public class BloomSettings
    {
        public readonly string Name;
        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(string name, float threshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = threshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }
    }
}
