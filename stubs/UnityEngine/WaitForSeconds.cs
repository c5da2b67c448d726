// Stand-in for UnityEngine's WaitForSeconds: resumes a coroutine after the given scaled game time.
namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine for a number of seconds of scaled game time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }
}
