/*
 * Turns a material's point lights into arrays for shader constants. BuildLightingCache fills
 * position, color, range and light-index arrays from m_Lights. UploadAllLights then sends them to
 * an effect by semantic, and PopulateRenderlistItem copies them into a render item. The build has
 * to run before either consumer, since both only read the arrays. Low shader quality makes build
 * and upload return at once.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainGraphics.Lighting
{
    public class LightingMaterial
    {
        /// <summary>
        /// One slot per supported light; null slots stand for no light.
        /// </summary>
        BrainSceneObjectPointLight[] m_Lights = new BrainSceneObjectPointLight[EngineSettings.MaxLights];

        public BrainSceneObjectPointLight[] Lights
        {
            get { return m_Lights; }
            set { m_Lights = value; }
        }
        bool m_Lit = true;
        bool m_UsesSingleLighting = false;

        public bool Lit
        {
            get { return m_Lit; }
            set { m_Lit = value; }
        }
        public bool UsesSingleLighting
        {
            get { return m_UsesSingleLighting; }
            set { m_UsesSingleLighting = value; }
        }


        public LightingMaterial()
        {
            
        }

        /// <summary>
        /// Copies only the two flags; the new material gets its own empty light arrays and caches.
        /// </summary>
        public LightingMaterial(LightingMaterial clone)
        {
            m_Lit = clone.m_Lit;
            m_UsesSingleLighting = clone.m_UsesSingleLighting;
        }

        public void OnDeserialize()
        {
        }

        public void BuildLightingCache()
        {
            // Low shader quality skips all cache work, leaving the arrays as any earlier build
            // left them.
            if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.Low)
                return;
           

            // Single lighting packs the non-null lights into the front of the pixel arrays.
            if (m_UsesSingleLighting)
            {
                // This walks m_LightCache.Length slots of m_Lights, so an assigned Lights array
                // must have at least MaxLights entries.
                for (int i = 0; i < m_LightCache.Length; i++)
                {
                    if (m_Lights[i] == null || m_LightCache[i] == null)
                    {
                        pixel_color_list[i].X = 0;
                        pixel_color_list[i].Y = 0;
                        pixel_color_list[i].Z = 0;
                        pixel_color_list[i].W = 0;
                    }
                }
                int k = 0;
                // k counts packed lights and indexes the MaxLights-long pixel arrays, so at most
                // MaxLights lights may be non-null. Example: lights A, null, B fill slots 0 and 1
                // with A and B.
                for (int i = 0; i < m_Lights.Length; i++)
                {
                    if (m_Lights[i] != null)
                    {
                        pixel_position[k].X = m_Lights[i].Position.X;
                        pixel_position[k].Y = m_Lights[i].Position.Y;
                        pixel_position[k].Z = m_Lights[i].Position.Z;
                        // RGB color with intensity in W; the range is the attenuation start and
                        // end.
                        pixel_color_list[k] = new Vector4(m_Lights[i].Color.ToVector3(), m_Lights[i].Intensity);
                        pixel_range_list[k] = new Vector2(m_Lights[i].Attenuation.Start, m_Lights[i].Attenuation.End);
                        k++;
                        m_LightCache[i]= m_Lights[i];
                    }
                }
                // Slots past the packed lights are zeroed too, so a light packed into a lower
                // slot is not also left in its old one.
                for (; k < pixel_color_list.Length; k++)
                    pixel_color_list[k] = new Vector4(0, 0, 0, 0);
            }


            // Runs with or without single lighting. Indexer slots are not packed: each holds its
            // own light's SceneLightIndex or 0, so A, null, B gives A's index, 0, B's index. Only
            // four slots are set, so MaxLights must be at least four.
            if (m_Lights[0] != null)
                POLightIndexer[0] = m_Lights[0].SceneLightIndex;
            else POLightIndexer[0] = 0;

            if (m_Lights[1] != null)
                POLightIndexer[1] = m_Lights[1].SceneLightIndex;
            else POLightIndexer[1] = 0;

            if (m_Lights[2] != null)
                POLightIndexer[2] = m_Lights[2].SceneLightIndex;
            else POLightIndexer[2] = 0;

            if (m_Lights[3] != null)
                POLightIndexer[3] = m_Lights[3].SceneLightIndex;
            else POLightIndexer[3] = 0;

        }

        /// <summary>
        /// Sets only parameters whose semantic ID is one of the four light IDs, addressed by the
        /// semantic's Index; other semantics are ignored.
        /// </summary>
        public void UploadAllLights(BrainEffect effect, BrainEffectSemantic[] shader_semantics)
        {
            if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.Low)
                return;

            for (int i = 0; i < shader_semantics.Length; i++)
            {
                switch (shader_semantics[i].ID)
                {
                    case BrainEffectSemanticID.OmniLightPositionSingle:
                        effect.Parameters[shader_semantics[i].Index].SetValue(pixel_position);
                        break;
                    case BrainEffectSemanticID.OmniLightColorSingle:
                        effect.Parameters[shader_semantics[i].Index].SetValue(pixel_color_list);
                        break;
                    case BrainEffectSemanticID.OmniLightRangeSingle:
                        effect.Parameters[shader_semantics[i].Index].SetValue(pixel_range_list);
                        break;

                    case BrainEffectSemanticID.POLightIndexer:
                        effect.Parameters[shader_semantics[i].Index].SetValue(POLightIndexer);
                        break;
                }
            }
        }

        /// <summary>
        /// Only color is reset for unused slots, so positions and ranges there can keep values from
        /// an earlier build.
        /// </summary>
        Vector3[] pixel_position = new Vector3[EngineSettings.MaxLights];
        Vector4[] pixel_color_list = new Vector4[EngineSettings.MaxLights];
        Vector2[] pixel_range_list = new Vector2[EngineSettings.MaxLights];

        BrainSceneObjectPointLight[] m_LightCache = new BrainSceneObjectPointLight[EngineSettings.MaxLights];

        int[] POLightIndexer = new int[EngineSettings.MaxLights];

        /// <summary>
        /// Copies every slot as last built and does not check shader quality, so at Low quality it
        /// copies whatever the arrays hold.
        /// </summary>
        internal void PopulateRenderlistItem(BrainRenderGeometryItem item)
        {
            for (int i = 0; i < EngineSettings.MaxLights; i++)
            {
                item.constLightPositionArray[i] = pixel_position[i];
                item.constLightColorArray[i] = pixel_color_list[i];
                item.constLightRangeArray[i] = pixel_range_list[i];
                item.constLightIndexer[i] = POLightIndexer[i];
            }
        }

        
    }
}
