/*
 * Pairs a lower and an upper value of any type; nothing here checks that Min is no greater than
 * Max.
 */
namespace BrainEngine
{
    public struct MinMaxVar<T>
    {
        public T Min;
        public T Max;

        public MinMaxVar(T min, T max)
        {
            this.Min = min;
            this.Max = max;
        }

        public override string ToString()
        {
            return Min.ToString() + " " + Max.ToString();
        }
    }
}
