/*
 * Keeps the last N samples in a ring buffer along with their running sum. Each Add subtracts the
 * overwritten sample and adds the new one, and empty slots count as zero until N samples have
 * arrived.
 */
namespace IXNOREN.Utils
{
    public sealed class RunningAverage
    {
        public float Average { get; private set;}
        private float[] Buffer { get; set; }
        private int CurrentIndex { get; set; }
        private float BufferTotal { get; set; }

        public RunningAverage(int bufferSize)
        {
            Buffer = new float[(bufferSize > 1) ? bufferSize : 1];
        }

        public float Add(float value)
        {
            float prev = Buffer[CurrentIndex];
            Buffer[CurrentIndex] = value;
            CurrentIndex = (CurrentIndex + 1) % Buffer.Length;
            BufferTotal = BufferTotal - prev + value;
            Average = BufferTotal / Buffer.Length;
            return Average;
        }
    }
}
