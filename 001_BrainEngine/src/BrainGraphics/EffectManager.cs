/*
 * Loads one BrainEffect per ShaderList value into an array indexed by that value. It then hands
 * the effects out either singly or as groups, taking each group as a range of the enum.
 * GetShader(Geom) is the selection path: it inspects the geom's type, its FX flags, its materials
 * and the global ShaderQuality setting, and returns the matching preloaded effect. Slots that were
 * skipped or whose file was not found stay null, so every getter can return null entries. Group
 * getters also depend on the declaration order of ShaderList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.BrainParticleSpace;

namespace BrainEngine.BrainGraphics
{
    public sealed class EffectManager
    {
        // array of all effects & ids
        BrainEffect[] m_Effects;

        // shared parameter pool
        private EffectPool m_SharedParameterPool;

        /// <summary>
        /// Effects
        /// </summary>
        public BrainEffect[] Effects
        {
            get
            {
                return m_Effects;
            }
        }

        /// <summary>
        /// Shared Parameter Pool
        /// </summary>
        public EffectPool SharedParameterPool
        {
            get
            {
                return m_SharedParameterPool;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public EffectManager()
        {
            // The array is sized to ShaderList.Count so that any enum value casts directly to its
            // slot index.
            m_Effects = new BrainEffect[(int)ShaderList.Count];

            m_SharedParameterPool = new EffectPool();

            // The loop starts at 1, so slot 0 is never loaded and stays null.
            for (int i = 1; i < (int)ShaderList.Count; i++)
            {
                // PPSkyBox and BillboardEffectSinglePass are never loaded here, so their slots
                // stay null and GetShader(ShaderList) returns null for them.
                switch (i)
                {
                    // skip PPSkyBox
                    case (int)ShaderList.PPSkyBox:
                        continue;

                    // skip billboard single pass
                    case (int)ShaderList.BillboardEffectSinglePass:
                        continue;
                }

                // The file name is lowercased so the check against content entries ignores case.
                // For example, Default becomes content\shaders\default.xnb.
                string shader_file_name = "Content\\Shaders\\" + ((ShaderList)i).ToString() + ".xnb";
                shader_file_name = shader_file_name.ToLower();

                string shadername = "Content\\Shaders\\" + ((ShaderList)i).ToString();

                // When a shader content table is present, a shader is loaded only if a lowercased
                // entry name equals the expected file name. Otherwise the loader falls back to
                // checking the file on disk, converting backslashes to the platform separator.
                if (GraphicDevice.ContentPipeline.Shaders != null)
                {
                    for (int j = 0; j < GraphicDevice.ContentPipeline.Shaders.Content.mEntries.Length; j++ )
                    {
                        // The inner loop does not break, so a name that appears twice in the table
                        // is loaded twice, and the later load overwrites the slot.
                        if (shader_file_name == GraphicDevice.ContentPipeline.Shaders.Content.mEntries[j].Name.ToLower())
                        {
                            m_Effects[i] = new BrainEffect(GraphicDevice.ContentPipeline.Load<Effect>(shadername), (ShaderList)i, shadername);
                        }
                    }
                }
                else if (GameData.FileExists((shadername + ".xnb").Replace('\\', System.IO.Path.DirectorySeparatorChar)))
                {
                    m_Effects[i] = new BrainEffect(GraphicDevice.ContentPipeline.Load<Effect>(shadername), (ShaderList)i, shadername);
                }
            }
        }

        public void SetEffectParameters(BrainEffect effect)
        {
        }

        // retrieves all particle shaders with bloom
        public BrainEffect[] GetAllParticleShaders()
        {
            List<BrainEffect> list = new List<BrainEffect>();

            // The order is fixed: the heat-haze effect comes first and the bloom particle effect
            // second.
            list.Add(m_Effects[(int)ShaderList.HeatHazeEffect]);
            list.Add(m_Effects[(int)ShaderList.ParticleEffectBloom]);

            return list.ToArray();
        }

        /// <summary>
        /// The shader GeomBillboard.AssignFrameShader takes, so billboards find their tree.
        /// </summary>
        public BrainEffect[] GetAllBillboardEffectShaders()
        {
            List<BrainEffect> list = new List<BrainEffect>();

            // The result holds a single entry, the unlit 3D geometry shader.
            list.Add(m_Effects[(int)ShaderList.Geometry3D_NoLights]);

            return list.ToArray();
        }

        public BrainEffect[] GetAll3DShaders()
        {
            List<BrainEffect> list = new List<BrainEffect>();

            // The range runs from Default_Highlight up to but not including
            // BillboardEffectSinglePass, so every enum member declared in between is included,
            // null slots and all.
            for (int i = (int)ShaderList.Default_Highlight; i < (int)ShaderList.BillboardEffectSinglePass; i++)
            {
                list.Add(m_Effects[i]);
            }

            return list.ToArray();
        }

        public BrainEffect[] GetAllSkinnedShaders()
        {
            List<BrainEffect> list = new List<BrainEffect>();

            // Unlike the 3D range, this one is inclusive at both ends, from DefaultSkinned through
            // Skinned_Bloom_Specular.
            for (int i = (int)ShaderList.DefaultSkinned; i <= (int)ShaderList.Skinned_Bloom_Specular; i++)
            {
                list.Add(m_Effects[i]);
            }

            return list.ToArray();
        }

        public BrainEffect[] GetAllTerrainShaders()
        {
            List<BrainEffect> list = new List<BrainEffect>();

            return list.ToArray();
        }

        public BrainEffect GetShader(ShaderList list)
        {
            // There is no bounds check, so a value outside 0..Count-1 throws
            // IndexOutOfRangeException.
            return m_Effects[(int)list];
        }

        // returns shader compatible with the effects and material of the geom
        public BrainEffect GetShader(Geom geom)
        {
            // Particle emitters are checked first. An emitter base that is not a
            // BrainParticleEmitter has no Properties to inspect, so it gets the bloom particle
            // shader.
            if (geom is BrainParticleEmitterBase)
            {
                BrainParticleEmitter emitter = geom as BrainParticleEmitter;

                if (emitter == null)
                    return m_Effects[(int)ShaderList.ParticleEffectBloom];

                if (emitter.Properties.SpecialEffect == EmitterSpecialEffect.HeatHaze)
                {
                    return m_Effects[(int)ShaderList.HeatHazeEffect];
                }

                return m_Effects[(int)ShaderList.ParticleEffectBloom];
            }

            // For skinned geoms, Highlight wins over Hue. Next, a missing or unlit
            // LightingMaterial falls back to DefaultSkinned, and only after that does shader
            // quality decide.
            if (geom is Geom3DSkinned)
            {
                if ((geom.GeomFX & BrainSceneObjectFX.Highlight) != 0)
                {
                    return m_Effects[(int)ShaderList.Skinned_Highlight];
                }

                if ((geom.GeomFX & BrainSceneObjectFX.Hue) != 0)
                {
                    return m_Effects[(int)ShaderList.Skinned_Hue];
                }
                else
                {
                    if (geom.LightingMaterial == null)
                        return m_Effects[(int)ShaderList.DefaultSkinned];

                    if (!geom.LightingMaterial.Lit)
                        return m_Effects[(int)ShaderList.DefaultSkinned];

                    switch (BrainRoot.EngineSettings.ShaderQuality)
                    {
                        case ShaderQuality.Low:
                            return m_Effects[(int)ShaderList.DefaultSkinned_A];

                        case ShaderQuality.Medium:
                            return m_Effects[(int)ShaderList.DefaultSkinned_AB];

                        case ShaderQuality.High:
                            // At High quality, a missing BrainMaterial or missing specular texture
                            // gives Skinned_Bloom; otherwise the result is the specular variant.
                            if (geom.BrainMaterial == null || geom.BrainMaterial.SpecularTexture == null)
                                return m_Effects[(int)ShaderList.Skinned_Bloom];
                            else
                                return m_Effects[(int)ShaderList.Skinned_Bloom_Specular];
                    }
                }
            }

            if (geom is Geom3D)
            {
                // A Geom3D without a BrainMaterial skips every test below and gets Default.
                if (geom.BrainMaterial != null)
                {
                    if ((geom.GeomFX & BrainSceneObjectFX.Highlight) != 0)
                    {
                        return m_Effects[(int)ShaderList.Default_Highlight];
                    }
                    else
                    {
                        if (geom.LightingMaterial == null)
                            return m_Effects[(int)ShaderList.Default];

                        if (!geom.LightingMaterial.Lit)
                            return m_Effects[(int)ShaderList.Default];

                        // A non-null TerrainTextures field routes the geom to terrain shaders. At
                        // High quality, normal-mapped terrain also needs TerrainNormals; without
                        // them it drops to DefaultTerrain_AB.
                        if (geom.BrainMaterial.TerrainTextures != null)
                        {
                            // terrain

                            switch (BrainRoot.EngineSettings.ShaderQuality)
                            {
                                case ShaderQuality.Low:
                                    return m_Effects[(int)ShaderList.DefaultTerrain_A];

                                case ShaderQuality.Medium:
                                    return m_Effects[(int)ShaderList.DefaultTerrain_AB];

                                case ShaderQuality.High:
                                    if (geom.BrainMaterial.TerrainNormals != null)
                                    {
                                        return m_Effects[(int)ShaderList.DefaultTerrain_AB_Normal];
                                    }
                                    else
                                        return m_Effects[(int)ShaderList.DefaultTerrain_AB];
                            }
                        }

                        switch (BrainRoot.EngineSettings.ShaderQuality)
                        {
                            // low shaders
                            case ShaderQuality.Low:
                                return m_Effects[(int)ShaderList.Default_A];

                            case ShaderQuality.Medium:
                                return m_Effects[(int)ShaderList.Default_AB];

                            case ShaderQuality.High:
                                // Worked example: at High quality, a lit Geom3D with a normal
                                // texture but no specular texture gets Default_AB_Normal. With
                                // neither texture it gets Default_Bloom.
                                if (geom.BrainMaterial.NormalTexture != null)
                                {
                                    if (geom.BrainMaterial.SpecularTexture != null)
                                    {
                                        return m_Effects[(int)ShaderList.Default_AB_Normal_Specular];
                                    }
                                    else
                                        return m_Effects[(int)ShaderList.Default_AB_Normal];
                                }
                                else
                                {
                                    if (geom.BrainMaterial.SpecularTexture != null)
                                    {
                                        return m_Effects[(int)ShaderList.Default_AB_Specular];
                                    }

                                    return m_Effects[(int)ShaderList.Default_Bloom];
                                }
                        }
                    }
                }
                return m_Effects[(int)ShaderList.Default];
            }

            // Geoms that match none of the checked types get the simple textured quad shader.
            return m_Effects[(int)ShaderList.SimpleTexturedQuad];
        }

        public void Update(float frame_time)
        {
        }
    }
}
