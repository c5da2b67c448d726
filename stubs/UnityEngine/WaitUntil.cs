// Stand-in for UnityEngine's WaitUntil: a coroutine waits until the predicate is true.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine until the predicate gives true.
    /// </summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            Predicate = predicate;
        }

        public override bool keepWaiting => !Predicate();
    }
}
