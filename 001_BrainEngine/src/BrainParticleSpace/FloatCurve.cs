/*
 * A keyframed float curve sampled at a time already normalized to the key range. The base picks
 * the two surrounding keys and a blend weight, and the result is their linear interpolation.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BrainEngine.BrainEngine2;
#endregion

namespace BrainEngine.BrainParticleSpace
{
    public class FloatCurve : ValueCurve<Single>
    {
        public Single GetValueAt(Single normalized_time)
        {
            Int32 lower_index;
            Int32 upper_index;
            Single blend_position;

            GetValueAtTime(normalized_time, out lower_index, out upper_index, out blend_position);

            return Helper.Lerp(m_Values[lower_index], m_Values[upper_index], blend_position);
        }
    }
}
