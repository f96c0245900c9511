/*
 * Moves a value back and forth between a minimum and a maximum at a fixed rate per second,
 * starting at the minimum and heading upward.
 */
namespace BrainEngine.BrainAnimation
{
    /// <summary>
    /// Linearly animate a value.
    /// </summary>
    public class LinearAnimator
    {
        private float mMinValue;
        private float mMaxValue;
        private float mSpeed;
        private float mValue;
        private bool mDownwardsAnimation;

        public float Value
        {
            get { return mValue; }
        }

        public LinearAnimator(float minvalue, float maxvalue, float speed)
        {
            mMinValue = minvalue;
            mMaxValue = maxvalue;
            mSpeed = speed;
            mValue = minvalue;
        }

        /// <summary>
        /// Step is speed times elapsed seconds, and an overshoot is clamped to the bound and flips
        /// direction. For example, with min 0, max 1 and speed 2, steps of 0.3 s give 0.6, then 1.2
        /// clamped to 1, then 0.4 on the way down.
        /// </summary>
        public void Update(BrainTime time)
        {
            float step = mSpeed * (float)time.ElapsedGameTime.TotalSeconds;
            if (mDownwardsAnimation)
            {
                mValue -= step; 
                if (mValue <= mMinValue)
                {
                    mValue = mMinValue; mDownwardsAnimation = false; 
                }
            }
            else
            {
                mValue += step;
                if (mValue >= mMaxValue)
                {
                    mValue = mMaxValue; mDownwardsAnimation = true; 
                }
            }
        }
    }
}
