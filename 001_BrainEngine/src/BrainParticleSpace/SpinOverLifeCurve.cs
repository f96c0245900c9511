/*
 * Float curve for a particle's spin over its life, bounded at ±180 and defaulting to 0 at both
 * ends. It loads from XML attributes or a content stream and writes back to XML under the same
 * Times and Values names its XML constructor reads. IsUsed reports whether any key is non-zero.
 * Sampling divides elapsed time by the lifetime and interpolates between the keys the base
 * selects.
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
    public class SpinOverLifeCurve : ValueCurve<Single>
    {
        /// <summary>
        /// Declared range for spin values, -180 to +180.
        /// </summary>
        public const Single Maximum = +180.0f;
        public const Single Minimum = -180.0f;

        /// <summary>
        /// Both Times and Values attributes must be present, with Values at least as long as Times;
        /// a missing Times leaves times null and the loop throws.
        /// </summary>
        public SpinOverLifeCurve(System.Xml.XmlElement element)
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

        public SpinOverLifeCurve() 
        {
            Add(0.0f, 0.0f);
            Add(1.0f, 0.0f);
        }

        /// <summary>
        /// Any key other than exactly 0 counts as in use; the default curve and an empty value
        /// array give false.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < m_Values.Length; i++)
                {
                    if (m_Values[i] != 0.0f)
                        return true;
                }
                return false;
            }
        }

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("SpinOverLifeCurve");
            xmlfile.WriteAttribute("Times", m_Times);
            xmlfile.WriteAttribute("Values", m_Values);
            xmlfile.CloseNode();
        }

        public void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            // Keys are stored as time and value pairs; a count of 0 leaves empty arrays.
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

        /// <summary>
        /// No clamp here: time 3 with maxtime 2 passes 1.5 on to GetValueAtTime.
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
