/*
 * Control that exposes a read-only progress value, which derived classes set through the protected
 * field.
 */
using System;

namespace BrainEngine.Interface.Controls
{
    public class ProgressBar : Control
    {
        protected float m_Progress = 0;

        public float Progress
        {
            get { return m_Progress; }
        }
    }
}
