// Stand-in for Unity.Collections' Allocator: the kinds of native allocation (all managed here).
namespace Unity.Collections
{
    /// <summary>
    /// Lifetime kind of a native container (only the kind named here); the stand-in keeps every
    /// container in managed memory.
    /// </summary>
    public enum Allocator
    {
        None = 1
    }
}
