/*
 * Holds a float curve over normalised particle lifetime that defaults to a flat zero. It loads
 * from XML or a binary content stream and writes XML under a node name suffixed with an id, so
 * several such curves can coexist. IsUsed lets callers skip curves whose keys are all zero.
 */
namespace BrainEngine.BrainParticleSpace
{
    using BrainEngine.BrainEngine2;
    using Microsoft.Xna.Framework.Content;
    using System.Xml;

    public class AngleOverLifeCurve : ValueCurve<float>
    {
        /// <summary>
        /// Public bounds for values of this curve; nothing in this class clamps to them.
        /// </summary>
        public const float Maximum = 180f;
        public const float Minimum = -180f;

        public AngleOverLifeCurve()
        {
            base.Add(0f, 0f);
            base.Add(1f, 0f);
        }

        /// <summary>
        /// Expects both Times and Values attributes, with at least as many values as times; pairs
        /// go through Add, so the keys end up sorted by time whatever order the attribute lists.
        /// </summary>
        public AngleOverLifeCurve(XmlElement element)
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

        public float GetValueAt(float time, float maxtime)
        {
            int index = 0;
            int nextIndex = 0;
            float weight = 0f;
            base.GetValueAtTime(time / maxtime, out index, out nextIndex, out weight);
            return Helper.Lerp(base.m_Values[index], base.m_Values[nextIndex], weight);
        }

        /// <summary>
        /// Binary layout: a count, then a time and a value per key, then a string that is read and
        /// discarded.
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

        public void ReadFromXmlEdFile(BrainXmlReader xmlfile)
        {
        }

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile, string id)
        {
            xmlfile.StartNode("AngleOverLifeCurve_" + id);
            xmlfile.WriteAttribute("Times", base.m_Times);
            xmlfile.WriteAttribute("Values", base.m_Values);
            xmlfile.CloseNode();
        }

        /// <summary>
        /// False when every key value is zero, as with the default two zero keys; a single nonzero
        /// key anywhere makes it true.
        /// </summary>
        public bool IsUsed
        {
            get
            {
                for (int i = 0; i < base.m_Values.Length; i++)
                {
                    if (base.m_Values[i] != 0f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
