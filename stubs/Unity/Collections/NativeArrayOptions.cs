// Stand-in for Unity.Collections' NativeArrayOptions: whether a new NativeArray is cleared.
namespace Unity.Collections
{
    /// <summary>
    /// Managed memory is always cleared, so both options give a zeroed array.
    /// </summary>
    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }
}
