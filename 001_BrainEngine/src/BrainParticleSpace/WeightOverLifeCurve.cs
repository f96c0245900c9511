/*
 * Float curve for a particle's weight over its life, with declared bounds of -10 to 10 and a
 * default of 1 at both ends. It loads from XML attributes or a content stream, writes back to XML,
 * and reports through IsUsed whether any key differs from 1. Sampling clamps elapsed time to the
 * lifetime, normalizes it, and interpolates between the keys the base selects.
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
    public class WeightOverLifeCurve : ValueCurve<Single>
    {
        /// <summary>
        /// Value bounds declared for this curve; the loaders here store values without checking
        /// them against these.
        /// </summary>
        public const Single Maximum = 10.0f;
        public const Single Minimum = -10.0f;

        /// <summary>
        /// True as soon as one key is not exactly 1.0; the default curve and an empty value array
        /// both give false.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < m_Values.Length; i++)
                {
                    if (m_Values[i] != 1.0f)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Both Times and Values attributes must be present, with Values at least as long as Times;
        /// a missing Times leaves times null and the loop throws.
        /// </summary>
        public WeightOverLifeCurve(System.Xml.XmlElement element)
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


        public WeightOverLifeCurve() 
        {
            Add(0.0f, 1.0f);
            Add(1.0f, 1.0f);
        }


        public void ReadFromXmlEdFile(BrainXmlReader xmlfile)
        {
 
        }

        /// <summary>
        /// Writes the same Times and Values attribute names the XML constructor looks for, so saved
        /// curves load back.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("WeightOverLifeCurve");
            xmlfile.WriteAttribute("Times", m_Times);
            xmlfile.WriteAttribute("Values", m_Values);
            xmlfile.CloseNode();
        }
        public void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            // Each key is a time followed by its value; a count of 0 leaves empty arrays.
            Int32 iNumberOfKeyframes = reader.ReadInt32();
            m_Times = new Single[iNumberOfKeyframes];
            m_Values = new Single[iNumberOfKeyframes];
            for (Int32 i = 0; i < iNumberOfKeyframes; i++)
            {
                m_Times[i] = reader.ReadSingle();
                m_Values[i] = reader.ReadSingle();
            }

            // Consumes the interpolation name after the keys so the reader ends past this curve.
            string interpolation = reader.ReadString();
        }

        public Single GetValueAt(Single time, Single maxtime)
        {
            // Time 4 with maxtime 2 is clamped to 2 and samples at 1.0; a maxtime of 0 makes the
            // ratio NaN or infinite.
            if (time > maxtime)
                time = maxtime;

            Int32 lower_index;
            Int32 upper_index;
            Single blend_position;

            GetValueAtTime(time / maxtime, out lower_index, out upper_index, out blend_position);

            return Helper.Lerp(m_Values[lower_index], m_Values[upper_index], blend_position);
        }
    }
}
