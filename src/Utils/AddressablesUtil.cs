/*
 * Adapts an Addressables load into a Task so callers can await it. The Completed callback faults
 * the task with OperationException when one is set, and otherwise completes it with the loaded
 * result.
 */
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace IXNOREN.Utils
{
    public static class AddressablesUtil
    {
        public static Task<T> LoadAssetAsync<T>(object key)
        {
            var taskCompletionSource = new TaskCompletionSource<T>();
            Addressables.LoadAssetAsync<T>(key).Completed += (AsyncOperationHandle<T> completedHandle) =>
            {
                if (completedHandle.OperationException != null)
                {
                    taskCompletionSource.SetException(completedHandle.OperationException);
                    return;
                }
                taskCompletionSource.SetResult(completedHandle.Result);
            };
            return taskCompletionSource.Task;
        }    
    }
}
