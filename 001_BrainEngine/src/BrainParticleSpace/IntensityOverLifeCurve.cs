/*
 * Float curve for intensity over a particle's life, loaded from XML attributes or a content stream
 * and saved back to XML. Its default keys rise from 0 at the start to 2 at mid-life and fall back
 * to 0 at the end. Sampling divides elapsed time by the lifetime, then interpolates between the
 * keys the base selects.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BrainEngine.BrainEngine2;

#endregion

namespace BrainEngine.BrainParticleSpace
{
    public class IntensityOverLifeCurve : ValueCurve<Single>
    {
        /// <summary>
        /// Needs both a Times and a Values attribute, with Values at least as long as Times;
        /// without Times the loop dereferences null and throws.
        /// </summary>
        public IntensityOverLifeCurve(System.Xml.XmlElement element)
        {
            float[] times = null;
            float[] values = null;

            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Times")
                    times = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);

                if (element.Attributes[i].Name == "Values")
                    values = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
            }


            for (int i = 0; i < times.Length; i++)
                this.Add(times[i], values[i]);
        }

        public IntensityOverLifeCurve()
        {
            Add(0.0f, 0.0f);
            Add(0.5f, 2f);
            Add(1f, 0.0f);
        }

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("IntensityOverLifeCurve");
            xmlfile.WriteAttribute("Times", m_Times);
            xmlfile.WriteAttribute("Values", m_Values);
            xmlfile.CloseNode();
        }

        public void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            Int32 iNumberOfKeyframes = reader.ReadInt32();
            m_Times = new Single[iNumberOfKeyframes];
            m_Values = new Single[iNumberOfKeyframes];
            for (Int32 i = 0; i < iNumberOfKeyframes; i++)
            {
                m_Times[i] = reader.ReadSingle();
                m_Values[i] = reader.ReadSingle();
            }

            // Read so the reader moves past the interpolation name that follows the keys; only the
            // keys are kept.
            string interpolation = reader.ReadString();
        }

        /// <summary>
        /// The ratio time / maxtime is passed on unclamped; time 1 with maxtime 4 samples the curve
        /// at 0.25.
        /// </summary>
        public Single GetValueAt(Single time, Single maxtime)
        {
            Int32 lower_index;
            Int32 upper_index;
            Single blend_position;

            GetValueAtTime(time / maxtime, out lower_index, out upper_index, out blend_position);

            return Helper.Lerp(m_Values[lower_index], m_Values[upper_index], blend_position);
        }
    }
}
