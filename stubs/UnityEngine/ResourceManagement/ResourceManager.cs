// Stand-in for Addressables' ResourceManager: group operations over other handles.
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
        /// Done at once, as the given operations are, with the handles as its result: Succeeded
        /// when all succeeded, else Failed with the first failure's exception. Releasing the group
        /// leaves the given handles valid.
        /// </summary>
        public AsyncOperationHandle<IList<AsyncOperationHandle>> CreateGenericGroupOperation(List<AsyncOperationHandle> operations)
        {
            var handles = new List<AsyncOperationHandle>(operations);
            var failed = handles.Select(handle => handle.Operation).FirstOrDefault(operation => operation.Status == AsyncOperationStatus.Failed);
            var group = failed == null
                ? new OperationState(AsyncOperationStatus.Succeeded, handles, null)
                : new OperationState(AsyncOperationStatus.Failed, handles, failed.Exception);
            return new AsyncOperationHandle<IList<AsyncOperationHandle>>(group);
        }
    }
}
