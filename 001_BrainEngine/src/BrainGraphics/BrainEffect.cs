/*
 * Wraps an XNA Effect with an ID and name, and forwards its parameters, techniques and
 * Begin/End/CommitChanges calls straight to the wrapped effect. The constructor matches each
 * effect parameter by name against the BrainEffectSemanticID enum. It then sorts the matched
 * parameters into geometry and material groups according to where their ID falls in the enum
 * order. The three semantic arrays are filled only in the constructor, so they describe the effect
 * exactly as it was passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
    public class BrainEffect
    {
        ShaderList m_ID;
        string m_Name;
        Effect m_D3DEffect;

        public ShaderList ID
        {
            get 
            {
                return m_ID;
            }
        }

        public string Name
        {
            get 
            {
                return m_Name;
            }
        }

        public Effect D3DEffect
        {
            get 
            {
                return m_D3DEffect;
            }
        }

        public EffectParameterCollection Parameters
        {
            get
            {
                return m_D3DEffect.Parameters;
            }
        }

        public EffectTechnique CurrentTechnique 
        {
            get
            {
                return m_D3DEffect.CurrentTechnique;
            }
            set
            {
                m_D3DEffect.CurrentTechnique = value;
            }
        }

        public EffectTechniqueCollection Techniques
        {
            get
            {
                return m_D3DEffect.Techniques;
            }
        }

        public void Begin(SaveStateMode mode)
        {
            m_D3DEffect.Begin(mode);
        }

        public void Begin()
        {
            m_D3DEffect.Begin();
        }

        public void End()
        {
            m_D3DEffect.End();
        }

        public void CommitChanges()
        {
            m_D3DEffect.CommitChanges();
        }

        #region Shader Semantics

        BrainEffectSemantic[] m_AllSemantics;
        public BrainEffectSemantic[] AllSemantics
        {
            get
            {
                return m_AllSemantics;
            }
        }

        BrainEffectSemantic[] m_MaterialSemantics;
        public BrainEffectSemantic[] MaterialSemantics
        {
            get
            {
                return m_MaterialSemantics;
            }
        }

        BrainEffectSemantic[] m_GeomSemantics;
        public BrainEffectSemantic[] GeomSemantics
        {
            get
            {
                return m_GeomSemantics;
            }
        }


        #endregion

        #region Constructor

        public BrainEffect(Effect fx, ShaderList id, string name)
        {
            m_D3DEffect = fx;
            m_ID = id;
            m_Name = name;

            // extract shader semantics
            List<BrainEffectSemantic> geomsemantics = new List<BrainEffectSemantic>();
            List<BrainEffectSemantic> materialsemantics = new List<BrainEffectSemantic>();

            // There is one entry per effect parameter, kept in parameter order, so AllSemantics[i]
            // describes Parameters[i] and its Index is i.
            m_AllSemantics = new BrainEffectSemantic[fx.Parameters.Count];

            for (int i = 0; i < m_AllSemantics.Length; i++)
            {
                // Tries each enum value by its ToString name. A parameter named exactly like a
                // member, say ObjectWorldMatrix, takes that ID and the search stops; any other
                // parameter keeps Unknown. The match is case-sensitive.
                for (int j = 0; j < (int)BrainEffectSemanticID.Count; j++)
                {
                    m_AllSemantics[i].ID = BrainEffectSemanticID.Unknown;
                    m_AllSemantics[i].Index = i;

                    if (fx.Parameters[i].Name == ((BrainEffectSemanticID)j).ToString())
                    {
                        m_AllSemantics[i].ID = (BrainEffectSemanticID)j;
                        break;
                    }
                }

                // Geometry semantics are IDs strictly above 1 and strictly below
                // ObjectWorldMatrix, so ObjectWorldMatrix itself is excluded. Inserting or
                // reordering enum members moves parameters between groups.
                if ((int)m_AllSemantics[i].ID > 1 && (int)m_AllSemantics[i].ID < (int)BrainEffectSemanticID.ObjectWorldMatrix)
                {
                    geomsemantics.Add(m_AllSemantics[i]);
                }

                // Material semantics are IDs strictly between ObjectWorldMatrix + 1 and Light0.
                // ObjectWorldMatrix, the value ObjectWorldMatrix + 1, and Light0 and everything
                // after it land in neither group.
                if ((int)m_AllSemantics[i].ID > (int)BrainEffectSemanticID.ObjectWorldMatrix + 1 && (int)m_AllSemantics[i].ID < (int)BrainEffectSemanticID.Light0)
                {
                    materialsemantics.Add(m_AllSemantics[i]);
                }
            }

            m_GeomSemantics = geomsemantics.ToArray();
            m_MaterialSemantics = materialsemantics.ToArray();
        }

        #endregion

    }
}
