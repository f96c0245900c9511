/*
 * Holds a float curve over normalised particle lifetime that defaults to a flat zero. It loads
 * from XML attributes or a binary content stream. It writes XML under a node name suffixed with
 * the given id, as the angle curve does.
 */
namespace BrainEngine.BrainParticleSpace
{
    using BrainEngine.BrainEngine2;
    using Microsoft.Xna.Framework.Content;
    using System.Xml;

    public class StrengthOverLifeCurve : ValueCurve<float>
    {
        public StrengthOverLifeCurve()
        {
            base.Add(0f, 0f);
            base.Add(1f, 0f);
        }

        public StrengthOverLifeCurve(XmlElement element)
        {
            float[] times = null;
            float[] values = null;
            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Times")
                {
                    times = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "Values")
                {
                    values = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
                }
            }
            for (int j = 0; j < times.Length; j++)
            {
                base.Add(times[j], values[j]);
            }
        }

        /// <summary>
        /// Example: with keys 0→0 and 1→10, time 3 of maxtime 4 maps to 0.75 and returns 7.5; time
        /// equal to maxtime hits the end-point case and returns the last value.
        /// </summary>
        public float GetValueAt(float time, float maxtime)
        {
            int index = 0;
            int nextIndex = 0;
            float weight = 0f;
            base.GetValueAtTime(time / maxtime, out index, out nextIndex, out weight);
            return Helper.Lerp(base.m_Values[index], base.m_Values[nextIndex], weight);
        }

        public void Read(ContentReader reader)
        {
            int count = reader.ReadInt32();
            base.m_Times = new float[count];
            base.m_Values = new float[count];
            for (int i = 0; i < count; i++)
            {
                base.m_Times[i] = reader.ReadSingle();
                base.m_Values[i] = reader.ReadSingle();
            }
            reader.ReadString();
        }

        /// <summary>
        /// The id keeps node names distinct when more than one strength curve is written to the
        /// same output.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile, string id)
        {
            xmlfile.StartNode("StrengthOverLifeCurve_" + id);
            xmlfile.WriteAttribute("Times", base.m_Times);
            xmlfile.WriteAttribute("Values", base.m_Values);
            xmlfile.CloseNode();
        }
    }
}
