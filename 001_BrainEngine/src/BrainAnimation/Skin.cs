using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// The skeleton of a skinned model with its animations, read after TOKEN_SKIN_BEGIN.
    /// Content layout, in the order Read reads it:
    ///   Int32 joints count
    ///   Int32 keyframe count, then that many Matrix: AllJoinAnimations, the keyframes of every joint
    ///         of every animation; a joint's keyframes are consecutive from its StartArrayIndex, one
    ///         matrix per frame
    ///   Int32 animation count, then for each animation:
    ///         Int32 SkinAnimationID slot (0 to 17), Int32 Framecount, Int32 Framerate, Single BlendOut,
    ///         then joints count joints, each as Joint.Read reads it, parents before their children,
    ///         each joint's Index its place in this list (its palette slot)
    /// Slots that no animation names stay null.
    /// </summary>
    public class Skin
    {
        private int m_JointsCount;
        public int JointsCount
        {
            get { return m_JointsCount; }
        }

        private Matrix[] m_AllJoinAnimations;
        public Matrix[] AllJoinAnimations
        {
            get { return m_AllJoinAnimations; }
        }

        /// <summary>
        /// One slot per SkinAnimationID.
        /// </summary>
        private Animation[] m_Animations = new Animation[18];
        public Animation[] Animations
        {
            get { return m_Animations; }
        }

        public void Read(ContentReader reader)
        {
            m_JointsCount = reader.ReadInt32();

            m_AllJoinAnimations = new Matrix[reader.ReadInt32()];
            for (int i = 0; i < m_AllJoinAnimations.Length; i++)
            {
                m_AllJoinAnimations[i] = reader.ReadMatrix();
            }

            int animation_count = reader.ReadInt32();
            for (int i = 0; i < animation_count; i++)
            {
                int slot = reader.ReadInt32();
                m_Animations[slot] = new Animation();
                m_Animations[slot].Read(reader, m_JointsCount);
            }
        }
    }
}
