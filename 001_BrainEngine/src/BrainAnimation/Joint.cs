/*
 * Holds one skeleton joint: its name and sid, its place in the hierarchy as an index and parent
 * index, and its initial, inverse-bind and pivot matrices. Read fills every field from a content
 * stream in one fixed order, which must match the order the data was written in. When the stream
 * lists keyframes, Read creates a JointAnimation that holds only a start index and a count into a
 * keyframe array, not the keyframes themselves.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.BrainAnimation
{
    public class Joint
    {

        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_sid;
        public string sid
        {
            get { return m_sid; }
            set { m_sid = value; }
        }


        private JointType m_JointType;
        public JointType JointType
        {
            get { return m_JointType; }
            set { m_JointType = value; }
        }

        /// <summary>
        /// Starts at -1 and stays there until Read or the setter gives it a value.
        /// </summary>
        private int m_Index = -1;
        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        /// <summary>
        /// Also -1 until Read or the setter assigns it.
        /// </summary>
        private int m_ParentIndex = -1;
        public int ParentIndex
        {
            get { return m_ParentIndex; }
            set { m_ParentIndex  = value; }
        }

        private Microsoft.Xna.Framework.Matrix m_InitialMatrix = Microsoft.Xna.Framework.Matrix.Identity;
        public Microsoft.Xna.Framework.Matrix InitialMatrix
        {
            get { return m_InitialMatrix; }
            set { m_InitialMatrix = value; }
        }

        /// <summary>
        /// Identity by default. Read overwrites it with the second of the three matrices in the
        /// stream.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix InverseBindMatrix = Microsoft.Xna.Framework.Matrix.Identity;

        private Microsoft.Xna.Framework.Matrix m_PivotMatrix = Microsoft.Xna.Framework.Matrix.Identity;
        public Microsoft.Xna.Framework.Matrix PivotMatrix
        {
            get { return m_PivotMatrix; }
            set { m_PivotMatrix = value; }
        }

        private JointAnimation m_Animations;
        public JointAnimation Animations
        {
            get { return m_Animations; }
            set { m_Animations = value; }
        }


        public Joint()
        {
            m_PivotMatrix = Microsoft.Xna.Framework.Matrix.Identity;
        }

        /// <summary>
        /// The fields are read in this order: two strings, three ints, three matrices, then two
        /// ints for the keyframes. If any read is moved or left out, every field after it is filled
        /// from the wrong bytes.
        /// </summary>
        public virtual void Read(ContentReader reader)
        {
            m_Name = reader.ReadString();
            m_sid = reader.ReadString();
            m_JointType = (JointType) reader.ReadInt32();
            m_Index = reader.ReadInt32();
            m_ParentIndex = reader.ReadInt32();
            m_InitialMatrix = reader.ReadMatrix();
            InverseBindMatrix = reader.ReadMatrix();
            m_PivotMatrix = reader.ReadMatrix();
            int keyframe_index = reader.ReadInt32();
            int keyframe_length = reader.ReadInt32();
            // A length of zero or less leaves Animations as it was, which is null on a new Joint,
            // so callers must check for null. For example, index 40 and length 12 give an
            // Animations with StartArrayIndex 40 and SizeArray 12.
            if (keyframe_length > 0)
            {
                m_Animations = new BrainEngine.BrainAnimation.JointAnimation();
                m_Animations.SizeArray = keyframe_length;
                m_Animations.StartArrayIndex = keyframe_index;
                
            }
        }
    }
}
