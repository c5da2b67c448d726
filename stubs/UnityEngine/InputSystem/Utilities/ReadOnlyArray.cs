// Stand-in for the Input System's ReadOnlyArray<TValue>: a read-only view over an array, as an
// action's bindings are handed out.
namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// A read-only view of an array; ToArray gives a copy.
    /// </summary>
    public readonly struct ReadOnlyArray<TValue>
    {
        private readonly TValue[] Array;

        public ReadOnlyArray(TValue[] array)
        {
            Array = array;
        }

        public TValue[] ToArray() => (TValue[])Array.Clone();
    }
}
