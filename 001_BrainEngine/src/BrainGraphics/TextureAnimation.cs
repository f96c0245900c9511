/*
 * Computes texture animation state over time: UV transformation matrices for scrolling and
 * rotation, and a frame index into a sequence of loaded textures. TextureAnimation.Update is given
 * the step time and the time since start; the two matrix animations use only the time since start,
 * so each matrix is a function of total time rather than an accumulation. TextureAnimationSequence
 * either derives its frame from total time and wraps around, or accumulates step time and stops on
 * the last frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{  
    public abstract class TextureAnimation
    {
        public Matrix TransformationMatrix;

        public abstract void Update(float elapsed_time , float elapsed_time_start);
    }
    
    public class TextureAnimationScrolling : TextureAnimation
    {
        private float m_UAmount;
        private float m_VAmount;

        public TextureAnimationScrolling(float u, float v)
        {
            m_UAmount = u;
            m_VAmount = v;
        }

        public override void Update(float elapsed_time , float elapsed_time_start)
        {
            // Offset grows linearly with total time: with u = 0.5 and 4 seconds elapsed, the U
            // translation is 2.
            this.TransformationMatrix = Matrix.CreateTranslation(elapsed_time_start * m_UAmount, elapsed_time_start * m_VAmount, 0);
        }      
    }

    public class TextureAnimationRotationOnSelf : TextureAnimation
    {
        private float m_UAmount;
        private float m_VAmount;

        public TextureAnimationRotationOnSelf(float u, float v)
        {
            m_UAmount = u;
            m_VAmount = v;
        }

        public override void Update(float elapsed_time, float elapsed_time_start)
        {
            // The amounts are degrees per second, converted to radians; the rotation is followed
            // by a translation of 0.5 in U and V.
            this.TransformationMatrix = Helper.CreateYawPitchRoll(Helper.ToRadian(m_UAmount * elapsed_time_start), 0, Helper.ToRadian(m_VAmount * elapsed_time_start)) * Matrix.CreateTranslation(0.5f, 0.5f, 0);
        }

    }

    public class TextureAnimationSequence
    {
        private float m_FramesPerSecond = 30;
        private Texture2D[] m_Sequences;
        private float m_SequenceIndex;
        private bool m_Loop;
        private float m_Timer;
        
        public bool Finished
        {
            get
            {
                if (m_Loop == true)
                    return false;
                else
                {
                    // Only a non-looping sequence finishes, once its timer reaches the last frame
                    // index; Length - 1 is exactly the value Update clamps to.
                    if (m_Timer >= m_Sequences.Length - 1)
                        return true;
                    else
                        return false;
                }
            }
        }

        public TextureAnimationSequence(string[] image_file_name_list, float framerate, bool loop)
        {
            // Replaces the default of 30 frames per second.
            m_FramesPerSecond = framerate;
            m_Sequences = new Texture2D[image_file_name_list.Length];
            for (int i = 0; i < image_file_name_list.Length; i++)
            {
                m_Sequences[i] = GraphicDevice.LoadTextureFromFile(image_file_name_list[i]);
            }
            m_Loop = loop;
        }

        public TextureAnimationSequence(TextureAnimationSequence clone)
        {
            m_FramesPerSecond = clone.m_FramesPerSecond;
            // The clone shares the same texture array and starts with its own timer and frame
            // index at zero.
            m_Sequences = clone.m_Sequences;
            m_Loop = clone.m_Loop;
        }
        
        /// <summary>
        /// Gets current texture
        /// </summary>
        /// <returns></returns>
        public Texture2D GetCurrentTexture()
        {
            return m_Sequences[(int)(m_SequenceIndex)];
        }

        public void Update(float elapsed_time , float elapsed_time_start)
        {
            if (m_Loop == true)
            {
                // Looping frame comes from total time: at 30 frames per second with 10 textures
                // and 0.5 s elapsed, 15 % 10 gives frame 5.
                m_SequenceIndex = m_FramesPerSecond * elapsed_time_start ;
                m_SequenceIndex = m_SequenceIndex % (m_Sequences.Length);
            }
            else
            {
                // Non-looping time accumulates per step and is clamped to the last frame, so
                // GetCurrentTexture keeps returning the final texture.
                m_Timer += elapsed_time * m_FramesPerSecond;
                if (m_Timer >= m_Sequences.Length)
                    m_Timer = m_Sequences.Length - 1;
                m_SequenceIndex = (int)(m_Timer);
            }
        }
    }
}
