// Part of the stand-in for Addressables' operation handles (not a Unity type): the state one
// operation shares between all copies of its handles.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// Status, result and exception of one operation, and the Completed callbacks waiting for it.
    /// A callback added once the operation is done runs at once. Released makes every handle to
    /// the operation invalid.
    /// </summary>
    internal sealed class OperationState
    {
        private readonly List<(Delegate Key, Action Invoke)> Callbacks = new List<(Delegate, Action)>();

        public AsyncOperationStatus Status { get; private set; }

        public object Result { get; private set; }

        public Exception Exception { get; private set; }

        public bool IsDone => Status != AsyncOperationStatus.None;

        public bool Released { get; set; }

        public void Complete(AsyncOperationStatus status, object result, Exception exception)
        {
            Status = status;
            Result = result;
            Exception = exception;

            var callbacks = Callbacks.ToArray();
            Callbacks.Clear();
            foreach (var callback in callbacks)
            {
                callback.Invoke();
            }
        }

        public void AddCompleted(Delegate key, Action invoke)
        {
            if (key == null)
            {
                return;
            }

            if (IsDone)
            {
                invoke();
                return;
            }

            Callbacks.Add((key, invoke));
        }

        public void RemoveCompleted(Delegate key)
        {
            var index = Callbacks.FindIndex(callback => callback.Key == key);
            if (index >= 0)
            {
                Callbacks.RemoveAt(index);
            }
        }
    }
}
