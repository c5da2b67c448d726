// Stand-in for Addressables' ResourceManager: group operations over other handles.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement
{
    /// <summary>
    /// Makes operations that wait for other operations.
    /// </summary>
    public class ResourceManager
    {
        /// <summary>
        /// Completes once every given operation is done, with the handles as its result: Succeeded
        /// when all succeeded, else Failed with the first failure's exception. Releasing the group
        /// leaves the given handles valid.
        /// </summary>
        public AsyncOperationHandle<IList<AsyncOperationHandle>> CreateGenericGroupOperation(List<AsyncOperationHandle> operations, bool releasedCachedOpOnComplete = false)
        {
            var group = new OperationState();
            var handles = new List<AsyncOperationHandle>(operations);

            void TryComplete()
            {
                if (group.IsDone || handles.Any(handle => !handle.IsDone))
                {
                    return;
                }

                var failed = handles.FirstOrDefault(handle => handle.Status == AsyncOperationStatus.Failed);
                if (failed.IsValid())
                {
                    group.Complete(AsyncOperationStatus.Failed, handles, failed.OperationException);
                }
                else
                {
                    group.Complete(AsyncOperationStatus.Succeeded, handles, null);
                }
            }

            foreach (var handle in handles.Where(handle => !handle.IsDone))
            {
                handle.Completed += _ => TryComplete();
            }
            TryComplete();

            return new AsyncOperationHandle<IList<AsyncOperationHandle>>(group);
        }
    }
}
