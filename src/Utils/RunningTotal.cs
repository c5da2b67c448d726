/*
 * Sums the last N added values with a ring buffer. Each Add replaces the oldest slot and adjusts
 * the total by the difference, and sizes below 1 are raised to 1.
 */
namespace IXNOREN.Utils
{
    public sealed class RunningTotal
    {
        public float Total { get; private set;}
        private float[] Buffer { get; set; }
        private int CurrentIndex { get; set; }

        public RunningTotal(int bufferSize)
        {
            Buffer = new float[(bufferSize > 1) ? bufferSize : 1];
        }

        public float Add(float value)
        {
            float prev = Buffer[CurrentIndex];
            Buffer[CurrentIndex] = value;
            CurrentIndex = (CurrentIndex + 1) % Buffer.Length;
            Total = Total - prev + value;
            return Total;
        }
    }
}
