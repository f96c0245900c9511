namespace BrainEngine
{
    public enum PointLightAnimationPreset
    {
        None,
        OscillateUpDown
    }
}
