/*
 * Sums the values whose timestamps fall within the last Timespan units of the given time. Entries
 * are stored newest first, and expired ones are trimmed on each Add or Update before the total is
 * recomputed.
 */
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    public sealed class TimedRunningTotal
    {
        public float Total { get; private set; }
        private List<(float value, float time)> Buffer { get; set; }
        private float Timespan { get; set; }

        public TimedRunningTotal(float timespan)
        {
            Buffer = new List<(float, float)>();
            Timespan = timespan;
        }

        public float Add(float value, float currentTime)
        {
            Buffer.Insert(0, (value, currentTime));
            return Update(currentTime);
        }

        public float Update(float currentTime)
        {
            float minTime = currentTime - Timespan;
            int index = -1;
            // Relies on newest-first order: the first entry older than minTime starts the tail
            // that is removed. Example: Timespan 2 and currentTime 10 give minTime 8, so an entry
            // at 8 stays and one at 7.9 goes.
            for (int i = 0; i < Buffer.Count; ++i)
            {
                if (Buffer[i].time < minTime)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                Buffer.RemoveRange(index, Buffer.Count-index);
            }


            Total = 0f;
            foreach ((float value, float time) tuple in Buffer)
            {
                Total += tuple.value;
            }

            return Total;
        }
    }
}
