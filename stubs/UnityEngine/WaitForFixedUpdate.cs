// Stand-in for UnityEngine's WaitForFixedUpdate: resumes a coroutine after the next fixed step.
namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine until after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
