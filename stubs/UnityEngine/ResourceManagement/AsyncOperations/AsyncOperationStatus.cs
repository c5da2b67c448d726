// Stand-in for Addressables' AsyncOperationStatus: how an operation ended.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// None while the operation runs, then Succeeded or Failed.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }
}
