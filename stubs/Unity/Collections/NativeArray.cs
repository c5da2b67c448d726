// Stand-in for Unity.Collections' NativeArray<T>: a fixed-length array of structs with Dispose and
// Reinterpret, held in a managed byte buffer so reinterpreted views alias the same memory.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    /// <summary>
    /// Elements live in a managed byte buffer; Reinterpret gives a view of another element type over
    /// the same bytes. Dispose drops this copy's buffer, after which element access throws.
    /// </summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private byte[] Buffer;
        private int ElementCount;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            }

            Buffer = new byte[length * Unsafe.SizeOf<T>()];
            ElementCount = length;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            Buffer = MemoryMarshal.AsBytes(array.AsSpan()).ToArray();
            ElementCount = array.Length;
        }

        private NativeArray(byte[] buffer, int length)
        {
            Buffer = buffer;
            ElementCount = length;
        }

        public bool IsCreated => Buffer != null;

        public int Length => ElementCount;

        public T this[int index]
        {
            get => Elements[CheckIndex(index)];
            set => Elements[CheckIndex(index)] = value;
        }

        private Span<T> Elements
        {
            get
            {
                if (Buffer == null)
                {
                    throw new ObjectDisposedException("The NativeArray has been deallocated or was never created.");
                }

                return MemoryMarshal.Cast<byte, T>(Buffer.AsSpan()).Slice(0, ElementCount);
            }
        }

        private int CheckIndex(int index)
        {
            if ((uint)index >= (uint)ElementCount)
            {
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{ElementCount}' Length.");
            }

            return index;
        }

        public T[] ToArray() => Elements.ToArray();

        /// <summary>
        /// An alias of the same memory as another element type; T and U must be the same size.
        /// </summary>
        public NativeArray<U> Reinterpret<U>() where U : struct
        {
            if (Unsafe.SizeOf<T>() != Unsafe.SizeOf<U>())
            {
                throw new InvalidOperationException($"Types {typeof(T)} ({Unsafe.SizeOf<T>()} bytes) and {typeof(U)} ({Unsafe.SizeOf<U>()} bytes) have different sizes.");
            }

            return new NativeArray<U>(Buffer, ElementCount);
        }

        /// <summary>
        /// An alias of the same memory as another element type of any size; expectedTypeSize must
        /// be the size of T. The length becomes the bytes held divided by the size of U.
        /// </summary>
        public NativeArray<U> Reinterpret<U>(int expectedTypeSize) where U : struct
        {
            if (Unsafe.SizeOf<T>() != expectedTypeSize)
            {
                throw new InvalidOperationException($"Type {typeof(T)} is {Unsafe.SizeOf<T>()} bytes, not the expected {expectedTypeSize}.");
            }

            var bytes = ElementCount * Unsafe.SizeOf<T>();
            if (bytes % Unsafe.SizeOf<U>() != 0)
            {
                throw new InvalidOperationException($"{bytes} bytes do not divide into elements of {typeof(U)} ({Unsafe.SizeOf<U>()} bytes).");
            }

            return new NativeArray<U>(Buffer, bytes / Unsafe.SizeOf<U>());
        }

        public void Dispose()
        {
            Buffer = null;
            ElementCount = 0;
        }
    }
}
