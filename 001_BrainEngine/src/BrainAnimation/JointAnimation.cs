using System;

using Microsoft.Xna.Framework;

namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Joint Animation Object
    /// This class is mainly used though the animator system.  
    /// ( Nobody wants to write all that matrix stuff ) 
    /// </summary>
    public class JointAnimation
    {
        #region Variables
        /// <summary>
        /// Plain data holder; the setters accept any values without checking them.
        /// </summary>
        private string m_Name;

        /// <summary>
        /// The keyframe array is returned and stored as the same reference, so changes made through
        /// the getter affect this animation.
        /// </summary>
        private Matrix[] m_KeyFrames;
        private int mStartArrayIndex;
        private int mSizeArray;
        #endregion
        #region Editor Methods
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public Matrix[] KeyFrames
        {
            get { return m_KeyFrames; }
            set { m_KeyFrames = value; }
        }
        public int StartArrayIndex
        {
            get { return mStartArrayIndex; }
            set { mStartArrayIndex = value; }
        }
        public int SizeArray
        {
            get { return mSizeArray; }
            set { mSizeArray = value; }
        }
        #endregion
    }

}
