using Microsoft.Xna.Framework;

namespace BrainEngine
{
    /// <summary>
    /// Culling frustum over XNA's BoundingFrustum. One instance is kept per camera or light and
    /// its matrix is set again each frame, so culling creates no new frustums.
    /// </summary>
    public class BrainFrustum
    {
        BoundingFrustum m_Frustum;

        public BrainFrustum(Matrix value)
        {
            m_Frustum = new BoundingFrustum(value);
        }

        /// <summary>
        /// Rebuilds the planes from a view * projection matrix.
        /// </summary>
        public void SetMatrix(ref Matrix value)
        {
            m_Frustum.Matrix = value;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            return m_Frustum.Contains(box);
        }
    }
}
