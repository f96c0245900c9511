/*
 * Holds the rendering settings for one scene: bloom, ambient texture and color, back-buffer clear
 * color, height fog, and the shadow light's position and strength. Each value sits in a plain
 * field with a get/set property and has no validation or change notification. Every field except
 * the ambient texture and height fog range starts with a default value.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainEngine2;
using BrainEngine.BrainGraphics.LDR;

namespace BrainEngine
{
    public class BrainSceneSettings
    {
        /// <summary>
        /// The default bloom uses a settings object named "Subtle", built from the values given
        /// here.
        /// </summary>
        BloomSettings m_BloomSettings = new BloomSettings("Subtle", 0.5f, 2.0f, 1.0f, 1.0f, 1.0f, 1.0f);
        Texture2D m_AmbientTexture;
        Color m_AmbientLighting = Color.Black;
        Color m_BackBufferColor = Color.Black;

        Color m_HeightFogColor = Color.White;
        /// <summary>
        /// This field has no initializer, so it holds its type's default until HeightFog is
        /// assigned.
        /// </summary>
        MinMaxVar<float> m_HeightFog;

        /// <summary>
        /// The shadow light starts at a fixed position, and shadows start at half strength (0.5).
        /// </summary>
        protected Vector3 m_ShadowLightPosition = new Vector3(50, -70, -50);
        protected float m_ShadowIntensity = 0.5f;

        public BloomSettings BloomSettings { get { return m_BloomSettings; } set { m_BloomSettings = value; } }
        public Texture2D AmbientTexture { get { return m_AmbientTexture; } set { m_AmbientTexture = value; } }
        public Color AmbientLighting { get { return m_AmbientLighting; } set { m_AmbientLighting = value; } }
        public Color BackBufferColor { get { return m_BackBufferColor; } set { m_BackBufferColor = value; } }
        public Color HeightFogColor { get { return m_HeightFogColor; } set { m_HeightFogColor = value; } }
        public MinMaxVar<float> HeightFog { get { return m_HeightFog; } set { m_HeightFog = value; } }
        public Vector3 ShadowLightPosition { get { return m_ShadowLightPosition; } set { m_ShadowLightPosition = value; } }
        public float ShadowIntensity { get { return m_ShadowIntensity; } set { m_ShadowIntensity = value; } }
    }
}
