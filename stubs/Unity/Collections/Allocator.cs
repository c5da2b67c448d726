// Stand-in for Unity.Collections' Allocator: the kinds of native allocation (all managed here).
namespace Unity.Collections
{
    /// <summary>
    /// Lifetime kind of a native container; the stand-in keeps every kind in managed memory.
    /// </summary>
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }
}
