/*
 * Runs a day clock and turns its position into a light color by blending between evenly spaced
 * color keys. Update advances the clock by frame time, maps the current minute to a slot in
 * ColorInterolators and writes the blended result into Color. Color is therefore rewritten on
 * every Update call, and a value set from outside lasts only until the next one.
 */
using System;
using BrainEngine.BrainEngine2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace BrainEngine.BrainGraphics
{
    [XmlRootAttribute("Omni Light", IsNullable = true)]
    public class SunLight
    {
        public SunLight()
        {
            SetDefaultColorInterpolators();
            // The constructor's direction (0,-1,1), normalized to about (0,-0.707,0.707), replaces
            // the (0,1,0) from the field initializer.
            m_Direction = new Vector3(0, -1, 1);
            m_Direction.Normalize();
        }
        
        public void SetDefaultColorInterpolators()
        {
            // Two keys split the day into halves: the first key sits at minute 0 and the second at
            // minute 720, and the blend wraps from the second back to the first.
            m_ColorInterolators = new Color[2];
            m_ColorInterolators[0] = new Color(255, 255, 255);
            m_ColorInterolators[1] = new Color(111, 111, 111);
        }

        private Color m_Color = Color.White;
        private float m_Minutes = 0.0f; // 1440 equals 24 hours of day
        private const float m_24HourMinutes = 1440.0f;
        private Vector3 m_Direction = new Vector3(0, 1, 0);

        private Color[] m_ColorInterolators;

        public Color[] ColorInterolators
        {
            get { return m_ColorInterolators; }
            set { m_ColorInterolators = value; }
        }

        private float m_Speed = 22; // as minutes per second

        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Vector3 Direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }
  
        public void Update(float frame_time)
        {
            // m_Speed is in day minutes per second of frame_time, so at 22 a full 1440-minute day
            // passes in about 65 seconds.
            m_Minutes += frame_time * m_Speed;

            if (m_Minutes >= m_24HourMinutes)
            {
                // The clock resets to zero rather than subtracting 1440, so minutes past the end
                // of the day are dropped.
                m_Minutes = 0;
            }


            // color interpolation
            float day_position = m_Minutes / m_24HourMinutes;
            day_position *= m_ColorInterolators.Length;

            // Example with two keys at minute 360: 360/1440 = 0.25, times 2 gives 0.5, so index0 =
            // 0, index1 = 1 and fraction = 0.5. The array needs at least one entry.
            int index0 = (int)day_position;
            int index1 = index0 + 1;

            // The last key blends toward key 0, which closes the daily cycle; with a single key
            // both indices are 0.
            if (index1 == m_ColorInterolators.Length)
            {
                index1 = 0;
            }

            float fraction = day_position - index0;

            float redfrac = Helper.Lerp(m_ColorInterolators[index0].R, m_ColorInterolators[index1].R, fraction);
            float grnfrac = Helper.Lerp(m_ColorInterolators[index0].G, m_ColorInterolators[index1].G, fraction);
            float blufrac = Helper.Lerp(m_ColorInterolators[index0].B, m_ColorInterolators[index1].B, fraction);

            // Each channel is truncated to a byte, and the three-channel constructor gives full
            // alpha.
            Color = new Color((byte)redfrac, (byte)grnfrac, (byte)blufrac);
        }
    }
}
