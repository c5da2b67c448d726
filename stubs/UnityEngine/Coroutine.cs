// Stand-in for UnityEngine's Coroutine: what StartCoroutine returns; yielding it waits until it ends.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A running coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool Finished;

        /// <summary>
        /// What the routine yielded last, which decides when it runs next.
        /// </summary>
        internal object Waiting;
        internal double ResumeAt;
        internal int LastStepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }
    }
}
