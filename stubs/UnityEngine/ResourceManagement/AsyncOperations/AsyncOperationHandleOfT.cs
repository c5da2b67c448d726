// Stand-in for Addressables' AsyncOperationHandle<TObject>: a typed handle with its result,
// exception, Completed and validity.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// A typed handle to an operation; converts to the untyped handle. A default or released handle
    /// is invalid, and reading its state throws. Operations here are done when made, so IsDone is
    /// true and a Completed handler runs as soon as it is added.
    /// </summary>
    public struct AsyncOperationHandle<TObject>
    {
        internal readonly OperationState Operation;

        internal AsyncOperationHandle(OperationState operation)
        {
            Operation = operation;
        }

        private OperationState Valid => IsValid() ? Operation : throw new Exception("Attempting to use an invalid operation handle");

        public bool IsValid() => Operation != null && !Operation.Released;

        public bool IsDone => Valid.Status != AsyncOperationStatus.None;

        public TObject Result => Valid.Result is TObject result ? result : default;

        public Exception OperationException => Valid.Exception;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                _ = Valid;
                value?.Invoke(this);
            }
            remove
            {
            }
        }

        /// <summary>
        /// Operations here finish when they are made, so this returns the result at once.
        /// </summary>
        public TObject WaitForCompletion() => Result;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.Operation);
    }
}
