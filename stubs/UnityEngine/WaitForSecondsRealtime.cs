// Stand-in for UnityEngine's WaitForSecondsRealtime: waits unscaled time (Time.realtimeSinceStartup).
namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine for a number of seconds of unscaled time.
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (WaitUntilTime < 0f)
                {
                    WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                }
                bool waiting = Time.realtimeSinceStartup < WaitUntilTime;
                if (!waiting)
                {
                    WaitUntilTime = -1f;
                }
                return waiting;
            }
        }

        public override void Reset()
        {
            WaitUntilTime = -1f;
        }
    }
}
