// Stand-in for the Input System's ReadOnlyArray<TValue>: a read-only view over an array, as the
// actions, action maps and bindings are handed out.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// A read-only view of an array: count, indexer, enumeration and a copy by ToArray.
    /// </summary>
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] Array;

        public ReadOnlyArray(TValue[] array)
        {
            Array = array;
        }

        public int Count => Array?.Length ?? 0;

        public TValue this[int index] => Array[index];

        public TValue[] ToArray() => Array == null ? new TValue[0] : (TValue[])Array.Clone();

        public IEnumerator<TValue> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return Array[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
