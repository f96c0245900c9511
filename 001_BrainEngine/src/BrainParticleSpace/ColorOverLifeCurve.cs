/*
 * Holds a colour curve over normalised particle lifetime, defaulting to constant white. Values
 * load from XML colour arrays or from a binary stream of four bytes per key, and they can be
 * regenerated at random. Sampling blends the red, green and blue channels of the two keys around
 * the requested time.
 */
namespace BrainEngine.BrainParticleSpace
{
    using BrainEngine.BrainEngine2;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Xml;

    public class ColorOverLifeCurve : ValueCurve<Color>
    {
        public ColorOverLifeCurve()
        {
            base.Add(0f, Color.White);
            base.Add(1f, Color.White);
        }

        public ColorOverLifeCurve(XmlElement element)
        {
            float[] times = null;
            Color[] values = null;
            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Times")
                {
                    times = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "Values")
                {
                    values = BrainXmlReader.GetColorArray(element.Attributes[i].Value);
                }
            }
            for (int j = 0; j < times.Length; j++)
            {
                base.Add(times[j], values[j]);
            }
        }

        public Color GetValueAt(float time, float maxtime)
        {
            int index = 0;
            int nextIndex = 0;
            float weight = 0f;
            base.GetValueAtTime(time / maxtime, out index, out nextIndex, out weight);
            Color color = base.m_Values[index];
            Color color2 = base.m_Values[nextIndex];
            // Only R, G and B are blended; the keys' alpha channel is not passed on to the result.
            return new Color(Helper.Lerp(color.R, color2.R, weight), Helper.Lerp(color.G, color2.G, weight), Helper.Lerp(color.B, color2.B, weight));
        }

        /// <summary>
        /// Rebuilds the curve with between 2 and color_count + 1 keys: random.Next(0, n) yields
        /// 0..n-1, so an input of 3 gives 2 to 4 keys and 0 gives exactly 2. A negative color_count
        /// makes random.Next throw.
        /// </summary>
        public void Random(int color_count, System.Random random)
        {
            color_count = 2 + random.Next(0, color_count);
            // Clearing first lets the first Add allocate fresh arrays instead of merging with the
            // old keys.
            this.Clear();
            for (int i = 0; i < color_count; i++)
            {
                if (i == 0)
                {
                    float time = 0f;
                    // NextDouble is below 1, so each channel lands in 0..254 after truncation.
                    Color color = new Color((byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0));
                    this.Add(time, color);
                }
                else if (i == (color_count - 1))
                {
                    float lastTime = 1f;
                    Color color2 = new Color((byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0));
                    this.Add(lastTime, color2);
                }
                else
                {
                    // Interior keys get random times in [0, 1); Add inserts them in time order, so
                    // the loop index does not fix their position.
                    float middleTime = (float) random.NextDouble();
                    Color color3 = new Color((byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0), (byte) (random.NextDouble() * 255.0));
                    this.Add(middleTime, color3);
                }
            }
        }

        public void Read(ContentReader reader)
        {
            int count = reader.ReadInt32();
            base.m_Times = new float[count];
            base.m_Values = new Color[count];
            for (int i = 0; i < count; i++)
            {
                base.m_Times[i] = reader.ReadSingle();
                // C# evaluates arguments left to right, so the stream holds R, G, B, A per key in
                // that order.
                base.m_Values[i] = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            }
            reader.ReadString();
        }

        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("ColorOverLifeCurve");
            xmlfile.WriteAttribute("Times", base.m_Times);
            xmlfile.WriteAttribute("Values", base.m_Values);
            xmlfile.CloseNode();
        }
    }
}
