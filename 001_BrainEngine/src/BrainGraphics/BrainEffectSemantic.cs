namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// A shader parameter known to the engine: its semantic and its index in the effect's
    /// Parameters.
    /// </summary>
    public struct BrainEffectSemantic
    {
        public BrainEffectSemanticID ID;
        public int Index;
    }
}
