using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Plays one animation at a time out of 18 slots indexed by SkinAnimationID, blending from a
    /// snapshot of the previous pose into the new one.
    /// </summary>
    public class SkinAnimator
    {
        Vector3[] mJointPositions;
        public Vector3[] JointPositions
        {
            get { return mJointPositions; }
        }

        /// <summary>
        /// Set to true, for the skinanimator to keep still
        /// </summary>
        bool m_Paused = false;

        Animator[] m_Animators;
        public Animator[] Animators
        {
            get { return m_Animators; }
            set { m_Animators = value; }
        }

        float[] m_Blending;
        bool[] m_BlendingIn;
        float m_BlendValue;

        SkinAnimationID m_AnimationPlayingID;
        public SkinAnimationID AnimationPlayingID
        {
            get { return m_AnimationPlayingID; }
        }

        Skin m_SkinRef;
        Matrix[] m_SnapshotFinalMatrices;

        //Used to store temporarily the matrices that are extracted from the animation itself, before modifying them
        Matrix[] mAnimationOnlyMatrices;

        private Matrix[] m_FinalMatrices;
        public Matrix[] FinalMatrices
        {
            get { return m_FinalMatrices; }
        }

        public Animator CurrentAnimation
        {
            get
            {
                // Throws if the playing ID casts to 18 or more.
                if (m_Animators[(int)m_AnimationPlayingID] != null)
                    return m_Animators[(int)m_AnimationPlayingID];
                
                return null;
            }
        }

        public bool Paused
        {
            get { return m_Paused;}
            set { m_Paused = value; }
        }

        public SkinAnimator(Skin skin_ref)
        {
            m_SkinRef = skin_ref;
            m_FinalMatrices = new Matrix[skin_ref.JointsCount];
            m_SnapshotFinalMatrices = new Matrix[skin_ref.JointsCount];
            mJointPositions = new Vector3[skin_ref.JointsCount];

            // The slot count 18 is also used in the copy constructor and assumes
            // skin_ref.Animations has at least 18 entries.
            m_Blending = new float[18];
            m_BlendingIn = new bool[18];
            m_Animators = new Animator[18];
            mAnimationOnlyMatrices = new Matrix[skin_ref.JointsCount];

            for (int i = 0; i < m_Animators.Length; i++)
            {
                if (skin_ref.Animations[i] != null)
                {
                    m_Animators[i] = new Animator(skin_ref, skin_ref.Animations[i]);
                }
            }
            m_BlendValue = 1;

        }


        /// <summary>
        /// Clones the current skinanimator entirely, but only copies the current snapshot matrix list
        /// </summary>
        /// <param name="clone"></param>
        public SkinAnimator(SkinAnimator clone)
        {
            m_SkinRef = clone.m_SkinRef;
            m_AnimationPlayingID = clone.m_AnimationPlayingID;
            m_Blending = new float[18];
            m_BlendingIn = new bool[18];
            m_Animators = new Animator[18];

            for (int i = 0; i < clone.m_Animators.Length; i++)
            {
                if (clone.m_Animators[i] != null)
                {
                    m_Animators[i] = new Animator(clone.m_Animators[i]);
                }
            }

            for (int i = 0; i < 18; i++)
            {
                m_Blending[i] = clone.m_Blending[i];
                m_BlendingIn[i] = clone.m_BlendingIn[i];
            }

            m_FinalMatrices = new Matrix[clone.m_FinalMatrices.Length];
            m_SnapshotFinalMatrices = new Matrix[clone.m_FinalMatrices.Length];
            mJointPositions = new Vector3[clone.m_FinalMatrices.Length];
            mAnimationOnlyMatrices = new Matrix[m_SkinRef.JointsCount];
            for (int i = 0; i < m_FinalMatrices.Length; i++)
            {
                m_FinalMatrices[i] = clone.m_FinalMatrices[i];
            }
            m_BlendValue = 1;
        }



        public Matrix GetMatrixFromJoint(int index)
        {
            // Returns the animation-only matrix, before the blend toward the snapshot.
            if (m_Animators[(int)m_AnimationPlayingID] == null) return Matrix.Identity;
            
            return
                mAnimationOnlyMatrices[index];
        }

        //Identical to the other method GetMatrixFromJoint. But it will search for the JointType defined, instead of the index
        public Matrix? GetMatrixFromJoint(JointType j)
        {
            if (m_SkinRef.Animations[(int)m_AnimationPlayingID] != null)
            {
                for (int i = 0; i < m_SkinRef.JointsCount; i++)
                {
                    if (m_SkinRef.Animations[(int)m_AnimationPlayingID].Joints[i].JointType == j)
                    {
                        return GetMatrixFromJoint(i);
                    }
                }
            }
            return Matrix.Identity;
        }

        //Stores a play flag that will be triggered when the current animation ends
        bool m_DoPlayOnceAndLoopNext = false;
        SkinAnimationID m_NextAnimationToPlay;
        bool m_NextAnimationLoops;
        /// <summary>
        /// Plays anim1 once, then UpdateAnimation switches to anim2 when anim1 reports Finished.
        /// Play clears the queued flag, so it has to be set after calling it.
        /// </summary>
        public void PlayAnimationOnceAndThenNext(SkinAnimationID anim1, SkinAnimationID anim2,bool anim2_loops)
        {
            Play(anim1, false);
            m_DoPlayOnceAndLoopNext = true;
            m_NextAnimationToPlay = anim2;
            m_NextAnimationLoops = anim2_loops;
        }
            public void AddAnimation(Animator animation, SkinAnimationID id)
        {
            m_Animators[(int)id] = animation;
        }

        /// <summary>
        /// Returns animation length in seconds
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public float GetAnimationLengthInSeconds(SkinAnimationID id)
        {
            if (m_Animators[(int)id] == null)
                return 0;
            else
                return (m_Animators[(int)id].AnimationRef.Framecount / (float)m_Animators[(int)id].AnimationRef.Framerate);
        }

        /// <summary>
        /// Returns true if the animation is currently playing
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsAnimationPlaying(SkinAnimationID id)
        {
            // True for the animation most recently started by Play, even after it finishes.
            if (m_BlendingIn[(int)id] == true) return true;
            return false;
        }

        /// <summary>
        /// Sets absolute speed, where 1 is "normal" speed, and anything above it moves 
        /// proportionally faster
        /// </summary>
        /// <param name="id"></param>
        /// <param name="speed"></param>
        public void SetAnimationSpeed(SkinAnimationID id, float speed)
        {
            if (m_Animators[(int)id] == null) return;
            m_Animators[(int)id].Speed = speed;

        }

        /// <summary>
        /// Returns true if the animation has finished blending in easing in this
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsAnimationReadyToFadeOut(SkinAnimationID id)
        {
            if (this.Animators[(int)id] == null) return true;

            // Looks ahead by 8 divided by BlendOut frames; for BlendOut 4 the lookahead is 2, so a
            // 30-frame animation is ready at timer 27.
            float nexttimer = this.Animators[(int)id].Timer + 1.0f/this.Animators[(int)id].AnimationRef.BlendOut * 8.0f;
            if (nexttimer >= (this.Animators[(int)id].AnimationRef.Framecount - 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called to update the animation timers and the blending between animations ONLY. Skin not modified
        /// </summary>
        /// <param name="time"></param>
        public void UpdateAnimation(BrainTime time)
        {

            if (m_Paused) return;

            // The blend weight reaches 1 after about 1/7 of a second, then stays clamped.
            m_BlendValue += (float)time.ElapsedGameTime.TotalSeconds * 7.0f;
            if (m_BlendValue > 1) m_BlendValue = 1;
            if (m_Animators[(int)m_AnimationPlayingID] != null)
            {
                m_Animators[(int)m_AnimationPlayingID].UpdateAnimation(time);
            }


            //If its set to loop afterwards with a different animation, then switch animations when the current one finishes
            if (m_DoPlayOnceAndLoopNext && m_Animators[(int)m_AnimationPlayingID] != null)
            {
                if (m_Animators[(int)m_AnimationPlayingID].Finished == true)
                {
                    m_DoPlayOnceAndLoopNext = false;
                    Play(m_NextAnimationToPlay, m_NextAnimationLoops);
                }
            }


        }

        /// <summary>
        /// Called to modify matricex in the skin, and copy matrices from the current animation score
        /// UpdateAnimation should be called before calling this method
        /// </summary>
        /// <param name="time"></param>
        public void UpdateSkin(BrainTime time)
        {

            if (m_Paused) return;
            Matrix modelrot;
            Vector3 joint_translate = Vector3.Zero;     


            if (m_Animators[(int)m_AnimationPlayingID] != null)
            {
                // Fills both arrays from the animation; the final matrices are then lerped from
                // the snapshot toward them.
                m_Animators[(int)m_AnimationPlayingID].UpdateSkin(mAnimationOnlyMatrices, m_FinalMatrices);

                for (int i = 0; i < m_FinalMatrices.Length; i++)
                {
                    Matrix.Lerp(ref m_SnapshotFinalMatrices[i], ref m_FinalMatrices[i], m_BlendValue, out m_FinalMatrices[i]);

                    //This is used for knowing the current position of joints relative to the skin
                    //Used to place, for example, weapons on hand joints
                    Matrix.Multiply(ref mAnimationOnlyMatrices[i],ref BrainSceneObjectModel.ColladaModelRotation, out modelrot);
                    // Transforming the origin yields each joint's position in model space after
                    // the model rotation.
                    Vector3.Transform(ref joint_translate, ref modelrot, out mJointPositions[i]);

                }
            }
            else
            {

                for (int i = 0; i < m_FinalMatrices.Length; i++)
                {
                    m_FinalMatrices[i] = Matrix.Identity;
                }
            }



        }


        public Animator Play(SkinAnimationID id, bool loop)
        {
            // Any call clears a queued follow-up animation.
            m_DoPlayOnceAndLoopNext = false;
            bool start_random_frame = false;
            if (m_Animators[(int)id] == null) return null;

            if(loop == true)
            {
                start_random_frame = true;
                //if the animation is playing continously already, 
                //then ignore new calls
                if (id == m_AnimationPlayingID && m_Animators[(int)id].Looping && !m_Animators[(int)id].Paused)
                    return null;
            }


            //reset animation blending
            for (int i = 0; i < m_BlendingIn.Length; i++)
            {
                m_BlendingIn[i] = false;
            }
            
            m_BlendingIn[(int)id] = true;

            //Copy current final matrices. Used to blendin
            //Animations must start in the same place where the previous ones were,
            //to look seamless;
            m_FinalMatrices.CopyTo(m_SnapshotFinalMatrices,0);

            
            m_BlendValue = 0;


            m_AnimationPlayingID = id;
            m_Animators[(int)id].Play(start_random_frame, loop);
            // Updated right away so the final matrices are valid before the next UpdateSkin.
            m_Animators[(int)id].UpdateSkin(mAnimationOnlyMatrices, m_FinalMatrices);

            return m_Animators[(int)id];
        }

    }
}
