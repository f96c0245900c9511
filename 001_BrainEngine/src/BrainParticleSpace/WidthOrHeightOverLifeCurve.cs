/*
 * Float curve for a particle's width or height over its life, bounded at -0.1 to 5 and defaulting
 * to 1 at both ends. It loads from XML attributes or a content stream and writes to XML under a
 * node name suffixed with a caller id, so one particle can store separate width and height curves.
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
    public class WidthOrHeightOverLifeCurve : ValueCurve<Single>
    {
        /// <summary>
        /// Declared value range, -0.1 to 5.
        /// </summary>
        public const Single Maximum = 5.0f;
        public const Single Minimum = -0.1f;

        /// <summary>
        /// Both Times and Values attributes must be present, with Values at least as long as Times;
        /// a missing Times leaves times null and the loop throws.
        /// </summary>
        public WidthOrHeightOverLifeCurve(System.Xml.XmlElement element)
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

        public WidthOrHeightOverLifeCurve() 
        {
            Add(0.0f, 1.0f);
            Add(1.0f, 1.0f);
        }

        /// <summary>
        /// The id is appended after an underscore, so id "Width" writes a node named
        /// WidthOrHeightOverLifeCurve_Width.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile, string id)
        {
            xmlfile.StartNode("WidthOrHeightOverLifeCurve_"+id);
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
