/*
 * Vector3 curve for a particle's position offset over its life, loaded from XML attributes or a
 * content stream and written back as XML. The two default keys are both the zero vector, so there
 * is no offset. Sampling clamps elapsed time to the lifetime, normalizes it, and linearly
 * interpolates between the keys the base selects.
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
    public class PositionOverLifeCurve : ValueCurve<Vector3>
    {
        /// <summary>
        /// Times is parsed as floats and Values as Vector3 values; both attributes must be present,
        /// and Values must be at least as long as Times.
        /// </summary>
        public PositionOverLifeCurve(System.Xml.XmlElement element)
        {
            float[] times = null;
            Vector3[] values = null;

            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Times")
                    times = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);

                if (element.Attributes[i].Name == "Values")
                    values = BrainXmlReader.GetVector3Array(element.Attributes[i].Value);
            }


            for (int i = 0; i < times.Length; i++)
                this.Add(times[i], values[i]);
        }

        public PositionOverLifeCurve() 
        {
            Add(0.0f, new Vector3(0, 0, 0));
            Add(1.0f, new Vector3(0, 0, 0));
        }


        public void ReadFromXmlEdFile(BrainXmlReader xmlfile)
        {
 
        }

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("PositionOverLifeCurve");
            xmlfile.WriteAttribute("Times", m_Times);
            xmlfile.WriteAttribute("Values", m_Values);
            xmlfile.CloseNode();
        }

        public void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            // Each key is a time followed by three floats; a count of 0 leaves empty arrays.
            Int32 iNumberOfKeyframes = reader.ReadInt32();
            m_Times = new Single[iNumberOfKeyframes];
            m_Values = new Vector3[iNumberOfKeyframes];
            for (Int32 i = 0; i < iNumberOfKeyframes; i++)
            {
                m_Times[i] = reader.ReadSingle();
                // C# evaluates arguments left to right, so the three floats are taken as X, Y, Z
                // in stream order.
                m_Values[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            }

            // The interpolation name closing the curve is read so the stream ends up just past it.
            string interpolation = reader.ReadString();
        }

        public Vector3 GetValueAt(Single time, Single maxtime)
        {
            // Time 3 with maxtime 2 is clamped to 2 and samples at 1.0; a maxtime of 0 makes the
            // ratio NaN or infinite, since float division does not throw.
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
