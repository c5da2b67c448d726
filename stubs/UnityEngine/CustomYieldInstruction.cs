// Stand-in for UnityEngine's CustomYieldInstruction: a coroutine yielding it waits while keepWaiting.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base for yield instructions that keep a coroutine waiting while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }
}
