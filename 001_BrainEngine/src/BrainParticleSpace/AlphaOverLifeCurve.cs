/*
 * Defines a float curve over a particle's normalised lifetime, keyed by time in 0..1, whose
 * default shape ramps up, holds and then ramps down. It can be filled from XML attributes or from
 * a binary content stream. It can be written back to XML under the attribute names the XML
 * constructor reads.
 */
namespace BrainEngine.BrainParticleSpace
{
    using BrainEngine.BrainEngine2;
    using Microsoft.Xna.Framework.Content;
    using System.Xml;

    public class AlphaOverLifeCurve : ValueCurve<float>
    {
        /// <summary>
        /// Example: at 0.1 the value is halfway between 0 and 255, from 0.2 to 0.8 it stays 255,
        /// and it falls back to 0 at 1.
        /// </summary>
        public AlphaOverLifeCurve()
        {
            base.Add(0f, 0f);
            base.Add(0.2f, 255f);
            base.Add(0.8f, 255f);
            base.Add(1f, 0f);
        }

        public AlphaOverLifeCurve(XmlElement element)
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
        /// Divides by maxtime to get the 0..1 curve position, so maxtime must be positive and time
        /// must lie in [0, maxtime]; other inputs make the segment search throw.
        /// </summary>
        public float GetValueAt(float time, float maxtime)
        {
            int index = 0;
            int nextIndex = 0;
            float weight = 0f;
            base.GetValueAtTime(time / maxtime, out index, out nextIndex, out weight);
            return Helper.Lerp(base.m_Values[index], base.m_Values[nextIndex], weight);
        }

        /// <summary>
        /// Replaces both arrays with the stream's count pairs in stored order without re-sorting,
        /// then reads and discards a trailing string.
        /// </summary>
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

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("AlphaOverLifeCurve");
            xmlfile.WriteAttribute("Times", base.m_Times);
            xmlfile.WriteAttribute("Values", base.m_Values);
            xmlfile.CloseNode();
        }
    }
}
