/*
 * Stores keyframes as two parallel arrays, times and values, where index i of each forms one key,
 * and keeps them sorted by time as keys are added. Subclasses sample it through GetValueAtTime,
 * which finds the pair of keys around a normalised time and a blend weight between them. Every
 * change replaces the arrays rather than resizing them. SetValues or the properties can install
 * arrays directly without sorting.
 */
namespace BrainEngine.BrainParticleSpace
{
    using System;

    public abstract class ValueCurve<T>
    {
        protected float[] m_Times;
        protected T[] m_Values;

        public ValueCurve()
        {
        }

        /// <summary>
        /// Finds j, the slot after the last key with a smaller time, and rebuilds both arrays one
        /// longer. Example: times [0, 0.5, 1] plus 0.2 gives j = 1 and [0, 0.2, 0.5, 1]. A time
        /// equal to an existing key lands before it, so duplicates are kept, and a time below all
        /// keys goes to slot 0.
        /// </summary>
        public void Add(float time, T value)
        {
            if (time < 0f)
            {
                throw new Exception("");
            }
            if (this.m_Times == null)
            {
                this.m_Times = new float[] { time };
                this.m_Values = new T[] { value };
            }
            else
            {
                int length = this.m_Times.Length + 1;
                float[] times = this.m_Times;
                T[] values = this.m_Values;
                this.m_Times = new float[length];
                this.m_Values = new T[length];
                int j = -1;
                for (int i = 0; i < times.Length; i++)
                {
                    if (time > times[i])
                    {
                        j = i;
                        if (((i + 1) < times.Length) && (times[i + 1] > time))
                        {
                            break;
                        }
                    }
                }
                j++;
                for (int k = 0; k < j; k++)
                {
                    this.m_Times[k] = times[k];
                    this.m_Values[k] = values[k];
                }
                this.m_Times[j] = time;
                this.m_Values[j] = value;
                for (int m = j + 1; m < this.m_Times.Length; m++)
                {
                    this.m_Times[m] = times[m - 1];
                    this.m_Values[m] = values[m - 1];
                }
            }
        }

        /// <summary>
        /// Leaves no arrays at all, so Add must follow before Edit, Remove or sampling, which all
        /// read the arrays.
        /// </summary>
        public void Clear()
        {
            this.m_Times = null;
            this.m_Values = null;
        }

        /// <summary>
        /// Matches by exact float equality and changes nothing when no key has that time.
        /// </summary>
        public void Edit(float time, T value)
        {
            for (int i = 0; i < this.m_Times.Length; i++)
            {
                if (time == this.m_Times[i])
                {
                    this.m_Values[i] = value;
                    return;
                }
            }
        }

        /// <summary>
        /// A time of exactly 1 selects the last key with weight 0. Otherwise the weight is (time -
        /// start) / (end - start): with keys at 0.2 and 0.8, time 0.5 gives 0.5. A zero-length
        /// segment from duplicate times can never satisfy start &lt;= time &lt; end, so it is
        /// skipped without dividing by zero.
        /// </summary>
        protected void GetValueAtTime(float time, out int index1, out int index2, out float weight)
        {
            if (time == 1f)
            {
                index1 = this.m_Times.Length - 1;
                index2 = this.m_Times.Length - 1;
                weight = 0f;
            }
            else
            {
                for (index1 = 0; index1 < (this.Times.Length - 1); index1++)
                {
                    float start = this.Times[index1];
                    float end = this.Times[index1 + 1];
                    if ((time >= start) && (time < end))
                    {
                        index2 = index1 + 1;
                        weight = 1f - ((end - time) / (end - start));
                        return;
                    }
                }
                // Reached for any time outside the first-to-last key range, such as a negative
                // value, a value above 1, or NaN.
                throw new Exception("it should never come here....");
            }
        }

        /// <summary>
        /// Uses exact time equality; an unknown time is silently ignored.
        /// </summary>
        public void Remove(float time)
        {
            int index = -1;
            for (int i = 0; i < this.m_Times.Length; i++)
            {
                if (time == this.m_Times[i])
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
                return;
            float[] times = this.m_Times;
            T[] values = this.m_Values;
            // Removing the only key leaves zero-length arrays rather than null, and a later Add
            // still works from them.
            this.m_Times = new float[this.m_Times.Length - 1];
            this.m_Values = new T[this.m_Values.Length - 1];
            for (int j = 0; j < index; j++)
            {
                this.m_Times[j] = times[j];
                this.m_Values[j] = values[j];
            }
            for (int k = index + 1; k < times.Length; k++)
            {
                this.m_Times[k - 1] = times[k];
                this.m_Values[k - 1] = values[k];
            }
        }

        /// <summary>
        /// Stores the given arrays by reference without copying, sorting or length checks, so
        /// callers must pass arrays of matching length in ascending time order.
        /// </summary>
        public void SetValues(float[] times, T[] values)
        {
            this.m_Times = times;
            this.m_Values = values;
        }

        /// <summary>
        /// Exposes the internal array itself; writes through it alter the curve directly.
        /// </summary>
        public float[] Times
        {
            get
            {
                return this.m_Times;
            }
            set
            {
                this.m_Times = value;
            }
        }

        public T[] Values
        {
            get
            {
                return this.m_Values;
            }
            set
            {
                this.m_Values = value;
            }
        }
    }
}
