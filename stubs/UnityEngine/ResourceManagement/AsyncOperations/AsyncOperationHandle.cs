// Stand-in for Addressables' AsyncOperationHandle (untyped): status, result, exception, Completed
// and validity of an operation.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// A handle to an operation; a default or released handle is invalid, and reading its state
    /// throws. Completed runs at once when added to a done operation.
    /// </summary>
    public struct AsyncOperationHandle
    {
        internal readonly OperationState Operation;

        internal AsyncOperationHandle(OperationState operation)
        {
            Operation = operation;
        }

        private OperationState Valid => IsValid() ? Operation : throw new Exception("Attempting to use an invalid operation handle");

        public bool IsValid() => Operation != null && !Operation.Released;

        public bool IsDone => Valid.IsDone;

        public AsyncOperationStatus Status => Valid.Status;

        public object Result => Valid.Result;

        public Exception OperationException => Valid.Exception;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                var handle = this;
                Valid.AddCompleted(value, () => value(handle));
            }
            remove => Valid.RemoveCompleted(value);
        }

        public object WaitForCompletion() => Valid.Result;
    }
}
