// Stand-in for UnityEngine.Rendering's IndexFormat: the size of a mesh's indices.
namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }
}
