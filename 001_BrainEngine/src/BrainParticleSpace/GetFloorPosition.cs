using Microsoft.Xna.Framework;

namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Position and normal are ref so the handler can write its results back.
    /// </summary>
    public delegate void GetFloorPosition(ref Vector3 position, ref Vector3 normal, Vector3 center, float radius);
}
