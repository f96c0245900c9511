/*
 * Base for control animators: subclasses move the referenced control in Update, and
 * SavePosition/RestorePosition snapshot and reapply its X and Y.
 */
namespace BrainEngine.Interface.Controls
{
    public abstract class ControlPositionAnimator
    {
        protected Control m_ControlRef;
        protected Microsoft.Xna.Framework.Vector2 m_SavedPosition;

        public abstract void Update(float elapsed_time);

        public ControlPositionAnimator(Control control)
        {
            m_ControlRef = control;
        }

        /// <summary>
        /// Restoring without saving first puts the control back at the zero vector.
        /// </summary>
        public void SavePosition()
        {
            m_SavedPosition = new Microsoft.Xna.Framework.Vector2(m_ControlRef.X, m_ControlRef.Y);
        }

        public void RestorePosition()
        {
            m_ControlRef.X = m_SavedPosition.X;
            m_ControlRef.Y = m_SavedPosition.Y;
        }
    }
}
