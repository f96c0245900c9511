/*
 * Produces a value that follows the sine of an angle in degrees, which Update advances by Speed
 * degrees per second. Without Loop, the angle stops at the limit, 90 by default, so the value
 * climbs to its peak and Finished turns true. With Loop, the angle keeps growing and the value
 * oscillates. The output is either the raw sine times Multiplier or, when Limits is set, the sine
 * mapped from [-1,1] into [Min,Max]. Each Update keeps the previous value and the step between the
 * two.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using BrainEngine;

namespace BrainEngine
{
    public class SinusAnimator
    {
        float m_Angle;
        float m_Speed;

        float m_AnimatedValue;
        float m_LastAnimatedValue;
        float m_AnimatedValueDifference;

        public float Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float AnimatedValue
        {
            get { return m_AnimatedValue; }
        }

        public float LastAnimatedValue
        {
            get { return m_LastAnimatedValue; }
        }

        public float AnimatedValueDifference
        {
            get { return m_AnimatedValueDifference; }
        }

        public float Multiplier
        {
            get { return m_Multiplier; }
            set { m_Multiplier = value; }
        }
        float m_Multiplier = 1;

        bool m_Loop;
        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        bool m_InReverseMode;

        /// <summary>
        /// At the default of 90 degrees the sine reaches 1, its peak.
        /// </summary>
        float m_AngleLimit = 90.0f;


        public MinMaxVar<float>? Limits
        {
            get { return m_Limits; }
            set { m_Limits = value; }
        }
        private MinMaxVar<float>? m_Limits;

        public SinusAnimator(float speed)
        {
            m_Speed = speed;
            m_Loop = false;
        }

        public SinusAnimator(float speed, float max_angle)
        {
            m_Speed = speed;
            m_Loop = false;
            m_AngleLimit = max_angle;
        }

        public bool RandomStartingAngle
        {
            get { return m_RandomStartingAngle; }
            set { m_RandomStartingAngle = value; }
        }
        bool m_RandomStartingAngle;

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="c">object to clone</param>
        public SinusAnimator(SinusAnimator c)
        {
            // Copies the running state too, including the current angle and outputs, so the copy
            // continues from the same point.
            m_Speed = c.m_Speed;
            m_Loop = c.m_Loop;
            m_InReverseMode = c.m_InReverseMode;
            m_Multiplier = c.m_Multiplier;
            m_AnimatedValueDifference = c.m_AnimatedValueDifference;
            m_AnimatedValue = c.m_AnimatedValue;
            m_LastAnimatedValue = c.m_LastAnimatedValue;
            m_Angle = c.m_Angle;
            m_LastAngle = c.m_LastAngle;
            m_Limits = c.m_Limits;
            m_RandomStartingAngle = c.m_RandomStartingAngle;
            m_AngleLimit = c.m_AngleLimit;

        }

        public SinusAnimator(float speed, bool loop)
        {
            m_Speed = speed;
            m_Loop = loop;
        }

        /// <summary>
        /// Only a non-looping animator can finish. It is true once the angle reaches the limit,
        /// even before the first Update after Play.
        /// </summary>
        public bool Finished
        {
            get
            {
                if (!m_Loop && m_Angle >= m_AngleLimit)
                {
                    return true;
                }
                return false;
            }
        }

        float m_LastAngle;

        public void Update(BrainTime time)
        {
            // The previous angle is saved first, so the difference covers exactly this frame's
            // change.
            m_LastAngle = m_Angle;
            m_Angle += (float)time.ElapsedGameTime.TotalSeconds * m_Speed;
            if (!m_Loop)
            {
                if (m_Angle >= m_AngleLimit)
                {
                    m_Angle = m_AngleLimit;
                }
                // Clamping the last angle too means that once the animation is finished, the
                // difference stays at zero.
                if (m_LastAngle >= m_AngleLimit)
                {
                    m_LastAngle = m_AngleLimit;
                }
            }

            // Multiplier is ignored on this path. For example, with Min 10 and Max 20, an angle of
            // 30 gives a sine of 0.5, which maps to 0.75 and then to 17.5.
            if (m_Limits.HasValue)
            {
                float a = (float)Math.Sin(Helper.ToRadian(m_Angle));
                float b = (float)Math.Sin(Helper.ToRadian(m_LastAngle));

                m_AnimatedValue = a;


                a = (a + 1.0f) / 2.0f;
                b = (b + 1.0f) / 2.0f;

                // This overwrites the raw sine stored just above; the difference is taken between
                // the two values mapped into Limits.
                m_AnimatedValue = MathHelper.Lerp(m_Limits.Value.Min , m_Limits.Value.Max , a );
                m_LastAnimatedValue = MathHelper.Lerp(m_Limits.Value.Min, m_Limits.Value.Max, b);
                m_AnimatedValueDifference = m_AnimatedValue - m_LastAnimatedValue;

            } else
            {
                // For example, with Multiplier 2 and an angle of 30, the value is 1.0.
                float result = (float)Math.Sin(Helper.ToRadian(m_Angle)) * m_Multiplier;
                float last_result = (float)Math.Sin(Helper.ToRadian(m_LastAngle)) * m_Multiplier;

                m_LastAnimatedValue = last_result;
                m_AnimatedValueDifference = result - last_result;
                m_AnimatedValue = result;

            }
        }

        /// <summary>
        /// A random start picks an angle in [0,360) and ignores start_angle. If it lands above the
        /// limit without Loop, Finished is true at once. Setting the last angle to the start angle
        /// keeps the first difference to one frame's step. LastAnimatedValue is not reset here.
        /// </summary>
        public void Play(float start_angle)
        {
            if (m_RandomStartingAngle)
            {
                m_Angle = (float)BrainRoot.Randomizer.NextDouble() * 360.0f;
            }
            else
            {
                m_Angle = start_angle;
            }
            m_LastAngle = m_Angle;
            m_AnimatedValueDifference = 0.0f;
            m_AnimatedValue = 0.0f;
            m_InReverseMode = false;
        }

        public void Play()
        {
            Play(0.0f);
        }
    }
}
