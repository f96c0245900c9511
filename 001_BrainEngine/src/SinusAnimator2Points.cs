/*
 * Animates sin(angle) times SmoothFactor. The angle, in degrees, advances by Speed degrees per
 * second and is clamped to [-90, 90], so the value stays between -SmoothFactor and +SmoothFactor
 * and stops at one end. Each Update also keeps the previous value and the step between the two.
 * Play resets everything to zero.
 */
using System;
using System.Linq;

namespace BrainEngine
{
    /// <summary>
    /// anim from point a to point b  and the way back 
    /// </summary>
    public class SinusAnimator2Points
    {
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

        bool m_Loop;
        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float SmoothFactor
        {
            get
            {
                return m_SmoothFactor;
            }
            set
            {
                m_SmoothFactor = value;

            }
        }

        float m_SmoothFactor;
        float m_PointA;
        float m_PointB;
        public SinusAnimator2Points(float speed , float pointa , float pointb , float smooth )
        {
            m_Speed = speed;
            m_Loop = false;
            m_PointA = pointa;
            m_PointB = pointb;

            m_SmoothFactor = smooth;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="c">object to clone</param>
        public SinusAnimator2Points(SinusAnimator2Points c)
        {
            // Copies only the settings. The angle and outputs keep their zero defaults, as they
            // would after Play.
            m_Speed = c.m_Speed;
            m_Loop = c.m_Loop;
            this.m_PointA = c.m_PointA;
            this.m_PointB = c.m_PointB;
            this.m_SmoothFactor = c.m_SmoothFactor;
        }


        float m_LastAngle = 0.0f;
        float m_Angle;


        /// <summary>
        /// For example, with Speed 45 and SmoothFactor 2 starting from 0: after 1 s the angle is 45
        /// and the value is about 1.414; after 2 s the angle is clamped at 90 and the value is 2.
        /// From then on the difference is 0. A negative Speed moves the angle toward -90 instead.
        /// </summary>
        public void Update(BrainTime time)
        {
            m_LastAngle = m_Angle;
            m_Angle += (float)time.ElapsedGameTime.TotalSeconds * m_Speed;


            if (m_Angle > 90.0f)
            {
                m_Angle = 90.0f;
            }
            if (m_Angle < -90.0f)
            {
                m_Angle = -90.0f;
            }
            float result = (float)Math.Sin(Helper.ToRadian(m_Angle)) * m_SmoothFactor;
            float last_result = (float)Math.Sin(Helper.ToRadian(m_LastAngle)) * m_SmoothFactor;

            m_LastAnimatedValue = last_result;
            m_AnimatedValueDifference = result - last_result;
            m_AnimatedValue = result;



            m_AnimatedValueDifference = result - last_result;
        }

        /// <summary>
        /// Returns to angle 0, where the value is 0.
        /// </summary>
        public void Play()
        {
            m_LastAnimatedValue = 0.0f;
            m_AnimatedValue = 0.0f;
            m_LastAngle = 0.0f;
            m_Angle = 0.0f;
        }
    }
}
