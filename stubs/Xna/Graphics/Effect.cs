// Stand-in for XNA Game Studio 3.1: graphics (Effect, EffectPool, EffectTechnique, EffectPass and their collections).
// A compiled shader cannot run here: a stand-in effect is the list of its parameter names (with element
// counts) and its techniques with their pass counts. Parameters keep the values set on them.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        readonly EffectParameterCollection m_Parameters;
        readonly EffectTechniqueCollection m_Techniques;
        EffectTechnique m_CurrentTechnique;

        /// <summary>
        /// parameterElements[i] is the element count of parameter i (0 for a parameter that is not an array).
        /// </summary>
        internal Effect(GraphicsDevice graphicsDevice, string[] parameterNames, int[] parameterElements,
            string[] techniqueNames, int[] techniquePassCounts)
            : base(graphicsDevice)
        {
            List<EffectParameter> parameters = new List<EffectParameter>();
            for (int i = 0; i < parameterNames.Length; i++)
                parameters.Add(new EffectParameter(parameterNames[i], parameterElements[i]));
            m_Parameters = new EffectParameterCollection(parameters);

            List<EffectTechnique> techniques = new List<EffectTechnique>();
            for (int i = 0; i < techniqueNames.Length; i++)
                techniques.Add(new EffectTechnique(graphicsDevice, techniqueNames[i], techniquePassCounts[i]));
            m_Techniques = new EffectTechniqueCollection(techniques);
            m_CurrentTechnique = techniques.Count > 0 ? techniques[0] : null;
        }

        public EffectParameterCollection Parameters { get { return m_Parameters; } }
        public EffectTechniqueCollection Techniques { get { return m_Techniques; } }

        public EffectTechnique CurrentTechnique
        {
            get { return m_CurrentTechnique; }
            set { m_CurrentTechnique = value; }
        }

        public void Begin()
        {
            Begin(SaveStateMode.None);
        }

        public void Begin(SaveStateMode saveStateMode)
        {
            if (m_CurrentTechnique == null)
                throw new InvalidOperationException("The effect has no current technique.");
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    public sealed class EffectPool
    {
    }

    public sealed class EffectTechnique
    {
        readonly string m_Name;
        readonly EffectPassCollection m_Passes;

        internal EffectTechnique(GraphicsDevice graphicsDevice, string name, int passCount)
        {
            m_Name = name;
            List<EffectPass> passes = new List<EffectPass>();
            for (int i = 0; i < passCount; i++)
                passes.Add(new EffectPass(graphicsDevice));
            m_Passes = new EffectPassCollection(passes);
        }

        public string Name { get { return m_Name; } }
        public EffectPassCollection Passes { get { return m_Passes; } }
    }

    public sealed class EffectPass
    {
        readonly GraphicsDevice m_GraphicsDevice;
        readonly PixelShader m_PixelShader = new PixelShader();

        internal EffectPass(GraphicsDevice graphicsDevice)
        {
            m_GraphicsDevice = graphicsDevice;
        }

        /// <summary>As in XNA, sets the pass's shader on the device, where it stays until another is set.</summary>
        public void Begin()
        {
            m_GraphicsDevice.PixelShader = m_PixelShader;
        }

        public void End()
        {
        }
    }

    public sealed class EffectTechniqueCollection
    {
        readonly List<EffectTechnique> m_Techniques;

        internal EffectTechniqueCollection(List<EffectTechnique> techniques)
        {
            m_Techniques = techniques;
        }

        /// <summary>Null when the effect has no technique of that name.</summary>
        public EffectTechnique this[string name]
        {
            get { return m_Techniques.Find(t => t.Name == name); }
        }
    }

    public sealed class EffectPassCollection
    {
        readonly List<EffectPass> m_Passes;

        internal EffectPassCollection(List<EffectPass> passes)
        {
            m_Passes = passes;
        }

        public int Count { get { return m_Passes.Count; } }
        public EffectPass this[int index] { get { return m_Passes[index]; } }
    }
}
