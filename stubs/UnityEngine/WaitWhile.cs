// Stand-in for UnityEngine's WaitWhile: a coroutine waits while the predicate is true.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Suspends a coroutine while the predicate gives true.
    /// </summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            Predicate = predicate;
        }

        public override bool keepWaiting => Predicate();
    }
}
