/*
 * Plays one skeletal animation against a skin. Play picks the start frame. Each tick,
 * UpdateAnimation advances a frame timer and turns it into two neighbouring key frames plus a
 * blend weight. UpdateSkin then blends each joint's two keys, chains them through parent joints
 * and applies the inverse bind matrices to fill the caller's arrays. The animator starts paused,
 * so UpdateAnimation does nothing until Play has been called. The copy constructor takes over
 * another animator's playback position and settings.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
#endregion
namespace BrainEngine.BrainAnimation
{
    public class Animator
    {
        #region Fields
        private Animation m_AnimationRef;
        private float m_Speed = 1.0f;
        private Skin m_SkinRef;
        /// <summary>
        /// Playback position counted in frames, not seconds: its whole part picks the current frame
        /// and its fraction the blend toward the next.
        /// </summary>
        public float m_Timer;
        /// <summary>
        /// Starts true, so UpdateAnimation returns at once until Play clears it.
        /// </summary>
        private bool m_Paused = true;

        private int m_FrameIndex = 0;
        private int m_FrameIndex2 = 1;
        /// <summary>
        /// How far UpdateSkin blends from m_FrameIndex toward m_FrameIndex2, from 0 to 1.
        /// </summary>
        private float m_FrameWeight = 0f;
        private bool m_Looping = true;
        private bool m_RandomParams = false;
        #endregion

        #region Properties
        public Animation AnimationRef
        {
            get { return m_AnimationRef; }
            set { m_AnimationRef = value; }
        }

        public float Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public bool Paused
        {
            get { return m_Paused; }
            set { m_Paused = value; }
        }

        public float Timer { get { return m_Timer; } }

        public bool Finished
        {
            get
            {
                // Finished means the end state that UpdateAnimation sets when a non-looping play
                // reaches the end: the last pair of frames with a weight of exactly 1.
                if (m_FrameIndex2 == m_AnimationRef.Framecount - 1 && m_FrameWeight == 1.0f)
                    return true;
                return false;
            }
        }

        public bool Looping
        {
            get { return m_Looping; }
            set { m_Looping = value; }
        }

        #endregion

        #region Constructors
        public Animator(Skin skin_ref, Animation anim_ref)
        {
            m_AnimationRef = anim_ref;
            m_SkinRef = skin_ref;
        }

        public Animator(Animator clone)
        {
            this.m_Looping = clone.m_Looping;
            this.m_Speed = clone.m_Speed;
            this.m_Paused = clone.m_Paused;
            this.m_AnimationRef = clone.m_AnimationRef;
            this.m_FrameWeight = clone.m_FrameWeight;
            this.m_FrameIndex2 = clone.m_FrameIndex2;
            this.m_FrameIndex = clone.m_FrameIndex;
            this.m_Timer = clone.m_Timer;
            this.m_SkinRef = clone.m_SkinRef;
            m_AnimationRef.Framecount = clone.m_AnimationRef.Framecount;
        }
        #endregion

        #region Methods
        public void Play(bool start_random_frame, bool looping)
        {
            m_Paused = false;
            m_Looping = looping;

            if (start_random_frame)
            {
                m_RandomParams = true;
                // Random.Next excludes its upper bound, so the start frame lies in 0..Framecount-3
                // and the second key stays in range; with 10 frames it is 0 to 7.
                m_FrameIndex = BrainRoot.Randomizer.Next(0, m_AnimationRef.Framecount - 2);
                m_FrameIndex2 = m_FrameIndex + 1;
                m_FrameWeight = 0.0f;
                // The timer is set to that frame so the next update continues from it.
                m_Timer = m_FrameIndex;
            }
            else
            {
                m_FrameIndex = 0;
                m_FrameIndex2 = 1;
                m_FrameWeight = 0.0f;
                m_Timer = 0.0f;
            }
        }
        public void UpdateAnimation(BrainTime time)
        {
            if (m_Paused)
                return;

            // The timer advances in frames: 0.016 s at 30 frames per second and speed 1 adds 0.48.
            m_Timer += (float)time.ElapsedGameTime.TotalSeconds * m_AnimationRef.Framerate * m_Speed;

            // Handle cyclic animation
            if (m_Looping)
            {
                // With 10 frames, a timer of 10.3 wraps to 0.3.
                if (m_Timer > m_AnimationRef.Framecount)
                {
                    m_Timer -= m_AnimationRef.Framecount;
                    // A step longer than a whole cycle restarts at frame 0 instead of wrapping
                    // again.
                    if (m_Timer > m_AnimationRef.Framecount)
                        m_Timer = 0;
                }

                m_FrameIndex = (int)m_Timer;
                m_FrameIndex2 = m_FrameIndex + 1;

                // Past the last frame the second key wraps to frame 0, so the last frame blends
                // into the first.
                if (m_FrameIndex2 >= m_AnimationRef.Framecount)
                    m_FrameIndex2 = 0;

                if (m_FrameIndex >= m_AnimationRef.Framecount)
                    m_FrameIndex = 0;

                // The else branch covers that wrap pair: with 10 frames and a timer of 9.4, the
                // keys are 9 and 0 and the weight is 1 - (10 - 9.4) = 0.4.
                if (m_FrameIndex2 > m_FrameIndex)
                    m_FrameWeight = 1.0f - (m_FrameIndex2 - m_Timer);
                else
                    m_FrameWeight = 1.0f - (m_AnimationRef.Framecount - m_Timer);

            }
            else
            {
                // when we reach the end of the animation then stop
                m_FrameIndex = (int)m_Timer;
                // Without looping the weight is just the timer's fraction, for example 0.6 at 3.6.
                m_FrameIndex2 = m_FrameIndex + 1;
                m_FrameWeight = 1.0f - (m_FrameIndex2 - m_Timer);

                // With 10 frames, reaching 9 pauses and pins frames 8 and 9 at weight 1; Finished
                // then reports true.
                if (m_Timer >= m_AnimationRef.Framecount - 1)
                {
                    m_Paused = true;
                    m_FrameIndex = m_AnimationRef.Framecount - 2;
                    m_FrameIndex2 = m_AnimationRef.Framecount - 1;
                    m_FrameWeight = 1.0f;
                    m_Timer = m_AnimationRef.Framecount - 1;

                }
            }

            // A timer at or below -1, for example after a negative Speed, truncates to a negative
            // index, which is rejected here.
            if (m_FrameIndex < 0)
                throw new Exception("animation 0");
            if (m_FrameIndex2 < 0)
                throw new Exception("animation 0");
        }

        public void UpdateSkin(Matrix[] animation_only_skeleton, Matrix[] final_animation_skeleotn)
        {
            // Key matrices of all joints share one flat array; a joint's keys start at its
            // StartArrayIndex, one per frame, so the frame indices are offsets from there.
            Matrix[] allJoints = m_SkinRef.AllJoinAnimations;

            Joint joint;
            int JointsCount = m_SkinRef.JointsCount;
            for (int i = 0; i < JointsCount; i++)
            {
                joint = m_AnimationRef.Joints[i];

                if (joint.Animations == null)
                {
                    animation_only_skeleton[joint.Index] = joint.InitialMatrix;
                }
                else if (joint.Animations.SizeArray > 0)
                {
                    // The joint's local pose is blended between the two current keys by
                    // m_FrameWeight.
                    Matrix.Lerp(ref allJoints[joint.Animations.StartArrayIndex + m_FrameIndex],
                                   ref allJoints[joint.Animations.StartArrayIndex + m_FrameIndex2],
                                   m_FrameWeight, out animation_only_skeleton[joint.Index]);
                }
                else
                {
                    animation_only_skeleton[joint.Index] = joint.InitialMatrix;
                }
                // The parent's entry must already hold its chained matrix from this call, so
                // Joints has to list each parent before its children.
                if (joint.ParentIndex != -1)
                    Matrix.Multiply(ref animation_only_skeleton[joint.Index], ref animation_only_skeleton[joint.ParentIndex], out animation_only_skeleton[joint.Index]);

            }

            for (int i = 0; i < JointsCount; i++)
            {
                joint = m_AnimationRef.Joints[i];
                // The inverse bind matrix comes first, then the animated world pose; the result is
                // stored by loop position i, not by joint.Index.
                Matrix.Multiply(ref joint.InverseBindMatrix, ref animation_only_skeleton[joint.Index], out final_animation_skeleotn[i]);
            }
        }
        #endregion
    }
}
