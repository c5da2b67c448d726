// Stand-in for Unity.Collections' NativeArray<T>: a fixed-length array of structs with Dispose,
// held in a managed array.
using System;

namespace Unity.Collections
{
    /// <summary>
    /// Elements live in a managed array. Dispose drops this copy's array, after which element
    /// access throws.
    /// </summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] Array;

        /// <summary>
        /// A zeroed array of the given length.
        /// </summary>
        public NativeArray(int length, Allocator allocator)
        {
            Array = new T[length];
        }

        /// <summary>
        /// A copy of array.
        /// </summary>
        public NativeArray(T[] array, Allocator allocator)
        {
            Array = (T[])array.Clone();
        }

        public T this[int index]
        {
            get => Elements[index];
            set => Elements[index] = value;
        }

        private T[] Elements => Array ?? throw new ObjectDisposedException("The NativeArray has been deallocated or was never created.");

        public void Dispose()
        {
            Array = null;
        }
    }
}
