/*
 * Builds a tree of 2D forms. A form made without a parent registers itself with
 * InterfaceDevice.Forms, while one made with a parent joins that parent's Containers list. Update
 * and Draw walk the tree and skip controls whose state is hidden, and Update also counts the
 * seconds since the last Show or Hide. Show affects only this form's own controls, whereas Hide
 * hides its controls and every child form recursively. A hidden child keeps being drawn until it
 * has been hidden for ten seconds.
 */
using System;
using System.Collections.Generic;
using BrainEngine.Interface.Controls;

namespace BrainEngine.Interface
{
    /// <summary>
    /// An object that is rendered in 2D.
    /// </summary>
    public class Form
    {
        #region Instance Uniform
        protected List<Form> mContainers = new List<Form>(50);
        protected bool m_Enabled = true;
        public Form()
        {
            mControls = new List<Control>(200);
			//This code associates the form with the device
            InterfaceDevice.Forms.Add(this);
        }
        public Form(Form form)
        {
            mControls = new List<Control>(200);
			//This code associates the form with its parent form
            form.Containers.Add(this);
        }
        public Form(Form form, int controlcapacity)
        {
            mControls = new List<Control>(controlcapacity);
			//This code associates the form with its parent form
            form.Containers.Add(this);
        }
        #endregion
        #region Updating
        /// <summary>
        /// Updates each non-hidden control with the frame's elapsed seconds, then the child forms.
        /// Only the timer for whichever of show or hide was requested last keeps running.
        /// </summary>
        internal void Update(BrainTime time)
        {
            float elapsedTime = (float)(time.ElapsedGameTime.TotalSeconds);
            for (int i = 0; i < mControls.Count; i++)
            {
                if (mControls[i].StateVisible == ControlStateVisible.Hidden) continue;
                mControls[i].Update(time, elapsedTime);
            }
            for (Int32 i = 0; i < mContainers.Count; i++)
            {
                mContainers[i].Update(time);
            }
            if (mCalledShow)
                mTimeShowed += (float)(time.ElapsedGameTime.TotalSeconds);
            if (mCalledHide)
                mTimeHidden += (float)(time.ElapsedGameTime.TotalSeconds);
        }
        internal void Draw()
        {
            #region Render the controls hold by this form
            for (int i = 0; i < mControls.Count; i++)
            {
                if (mControls[i].StateVisible == ControlStateVisible.Hidden) continue;
                mControls[i].Draw();
            }
            #endregion

            #region Render the controls hold by the all the "child" forums of this form
            // Example: a child hidden 3 seconds ago is still drawn, while one hidden for 10
            // seconds or more is skipped; a child that was never hidden is always drawn.
            for (int i = 0; i < mContainers.Count; i++) if (!mContainers[i].CalledHide || (mContainers[i].TimeHidden < 10f)) mContainers[i].Draw();
            #endregion
        }
        /// <summary>
        /// Shows only controls whose state is Hidden and leaves the others as they are; child forms
        /// are untouched.
        /// </summary>
        public void ShowControlsThatAreHidden(ControlShowOptions options)
        {
            for (int i = 0; i < mControls.Count; i++)
                if (mControls[i].StateVisible == ControlStateVisible.Hidden)
                    mControls[i].Show(options);
        }
        /// <summary>
        /// Counts every call, but shows the controls and restarts the show timer only when the form
        /// is not already in the shown state.
        /// </summary>
        public virtual void Show(ControlShowOptions options, bool formonly)
        {
            mCalledTimes++;
            if (!mCalledShow)
            {
                mTimeShowed = 0;
                mCalledShow = true;
                mCalledHide = false;
                for (int i = 0; i < mControls.Count; i++)
                {
                    mControls[i].Show(options);
                }
            }
        }
        public virtual void Show(ControlShowOptions options)
        {
            Show(options, false);
        }
        /// <summary>
        /// Acts once per show/hide cycle: repeated calls do nothing until Show is called again.
        /// </summary>
        public virtual void Hide(ControlShowOptions options)
        {
            if (!mCalledHide)
            {
                mTimeHidden = 0;
                mCalledShow = false;
                mCalledHide = true;
                for (int i = 0; i < mControls.Count; i++)
                {
                    mControls[i].Hide(options);
                }
                for (int i = 0; i < mContainers.Count; i++)
                {
                    mContainers[i].Hide(options);
                }
            }
        }
        /// <summary>
        /// Passes the mode down to child forms; the base class does nothing else with it.
        /// </summary>
        public virtual void SetScreenMode(bool widescreen)
        {
            for (int i = 0; i < mContainers.Count; i++)
            {
                mContainers[i].SetScreenMode(widescreen);
            }
        }

        /// <summary>
        /// A base form reports no control under the mouse; subclasses can override this.
        /// </summary>
        public virtual bool IsMouseInsideAControl()
        {
            return false;
        }
        #endregion

        #region Private Variables/Headers
        float mTimeShowed;
        float mTimeHidden;
        int mCalledTimes = 0;
        bool mCalledShow;
        bool mCalledHide;
        #endregion

        #region Public Variables
        protected List<Control> mControls;
        public float TimeShowed
        {
            get
            {
                return mTimeShowed;
            }
        }
        public float TimeHidden
        {
            get
            {
                return mTimeHidden;
            }
        }
        public int CalledTimes
        {
            get { return mCalledTimes; }
        }
        public bool CalledShow
        {
            get
            {
                return mCalledShow;
            }
        }
        public bool CalledHide
        {
            get
            {
                return mCalledHide;
            }
        }
        public List<Control> Controls
        {
            get
            {
                return mControls;
            }
        }
        public List<Form> Containers
        {
            get
            {
                return mContainers;
            }
        }

        /// <summary>
        /// If this control is disabled, it won't get highlighted and clicked...
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            // Disabling removes the highlight from this form's controls. Child forms are not
            // affected, and re-enabling changes nothing.
            set
            {
                m_Enabled = value;
                if (!m_Enabled)
                {
                    for (int i = 0; i < mControls.Count; i++)
                    {
                        mControls[i].DeHighlight();
                    }
                }
            }
        }

        /// <summary>
        /// True for a form with no controls.
        /// </summary>
        public bool AllControlsHidden
        {
            get
            {
                for (int i = 0; i < mControls.Count; i++)
                {
                    if (mControls[i].StateVisible != ControlStateVisible.Hidden)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Also true when there are no controls; any control in a state other than Shown makes it
        /// false.
        /// </summary>
        public bool AllControlsAreShown
        {
            get
            {
                for (int i = 0; i < mControls.Count; i++)
                {
                    if (mControls[i].StateVisible != ControlStateVisible.Shown)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion
    }
}
