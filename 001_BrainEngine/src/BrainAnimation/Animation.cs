using Microsoft.Xna.Framework.Content;

namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// One clip of a skin: its length in frames, its speed in frames per second, and one joint per
    /// skin joint whose keyframe range points into the skin's AllJoinAnimations.
    /// </summary>
    public class Animation
    {
        private int m_Framecount;
        public int Framecount
        {
            get { return m_Framecount; }
            set { m_Framecount = value; }
        }

        private int m_Framerate;
        public int Framerate
        {
            get { return m_Framerate; }
        }

        /// <summary>
        /// Fade-out rate: the higher it is, the closer to its end the clip becomes ready to fade out.
        /// </summary>
        private float m_BlendOut;
        public float BlendOut
        {
            get { return m_BlendOut; }
        }

        private Joint[] m_Joints;
        public Joint[] Joints
        {
            get { return m_Joints; }
        }

        /// <summary>
        /// Reads the part of the skin layout after the slot number (see Skin).
        /// </summary>
        internal void Read(ContentReader reader, int joints_count)
        {
            m_Framecount = reader.ReadInt32();
            m_Framerate = reader.ReadInt32();
            m_BlendOut = reader.ReadSingle();

            m_Joints = new Joint[joints_count];
            for (int i = 0; i < m_Joints.Length; i++)
            {
                m_Joints[i] = new Joint();
                m_Joints[i].Read(reader);
            }
        }
    }
}
