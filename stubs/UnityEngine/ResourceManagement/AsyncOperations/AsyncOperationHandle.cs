// Stand-in for Addressables' AsyncOperationHandle (untyped): a typed handle converted so that
// handles of several types can be listed together (for ResourceManager's group operation).
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// An untyped handle to an operation; the game only collects these.
    /// </summary>
    public struct AsyncOperationHandle
    {
        internal readonly OperationState Operation;

        internal AsyncOperationHandle(OperationState operation)
        {
            Operation = operation;
        }
    }
}
