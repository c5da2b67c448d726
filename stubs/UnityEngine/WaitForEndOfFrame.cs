// Stand-in for UnityEngine's WaitForEndOfFrame: resumes a coroutine at the end of the frame.
namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine until the end of the frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
