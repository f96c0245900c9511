using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    /// <summary>
    /// The water surface: a flat, unlit, subdivided square on the XZ plane, placed by its world
    /// matrix, whose vertices rise and fall in a travelling wave while it is not culled.
    /// </summary>
    public class GeomWater : Geom3D
    {
        /// <summary>
        /// Side of the default surface, and the height (above and below 0), speed in radians per
        /// second and spatial frequency in radians per unit of its wave.
        /// </summary>
        public const float DefaultSize = 1.0f;
        private const float WaveHeight = 0.02f;
        private const float WaveSpeed = 2.0f;
        private const float WaveFrequency = 6.0f;

        private float m_WavePhase;

        /// <summary>
        /// Builds the default surface through Geom3D.CreateRectangle: subdivision extra cuts per
        /// side, the shared white material, a water blue vertex colour. The box holds the whole
        /// wave.
        /// </summary>
        public void SetDefault(int subdivision)
        {
            Geom3D rectangle = CreateRectangle(DefaultSize, subdivision, null, new Color(40, 90, 150));

            m_Vertices = rectangle.Vertices;
            m_Indices = rectangle.Indices;
            m_GeomInfo = rectangle.DrawCallParams;
            m_Material = rectangle.BrainMaterial;
            m_LightingMaterial = rectangle.LightingMaterial;

            mAABB = new BoundingBox(new Vector3(-DefaultSize / 2, -WaveHeight, -DefaultSize / 2),
                                    new Vector3(DefaultSize / 2, WaveHeight, DefaultSize / 2));
            mRequiresFilling = true;
        }

        /// <summary>
        /// A culled surface keeps its last shape. The vertices are drawn from memory, so moving them
        /// is enough; the render item is refilled as well.
        /// </summary>
        public override void Update(BrainTime time)
        {
            if (Culled || m_Vertices == null)
                return;

            m_WavePhase += (float)time.ElapsedGameTime.TotalSeconds * WaveSpeed;

            VertexFormat.Geometry3D[] verts = (VertexFormat.Geometry3D[])m_Vertices;
            for (int i = 0; i < verts.Length; i++)
            {
                verts[i].Position.Y = WaveHeight * (float)Math.Sin(m_WavePhase + (verts[i].Position.X + verts[i].Position.Z) * WaveFrequency);
            }
            mRequiresFilling = true;

            base.Update(time);
        }
    }
}
