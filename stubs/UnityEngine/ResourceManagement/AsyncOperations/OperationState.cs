// Part of the stand-in for Addressables' operation handles (not a Unity type): the state one
// operation shares between all copies of its handles.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// Status, result and exception of one operation, all given when it is made: operations here
    /// finish when they are made. Released makes every handle to the operation invalid.
    /// </summary>
    internal sealed class OperationState
    {
        public OperationState(AsyncOperationStatus status, object result, Exception exception)
        {
            Status = status;
            Result = result;
            Exception = exception;
        }

        public AsyncOperationStatus Status { get; }

        public object Result { get; }

        public Exception Exception { get; }

        public bool Released { get; set; }
    }
}
