// Stand-in for UnityEngine's Space: whether a Transform moves in world or in its own space.
namespace UnityEngine
{
    /// <summary>
    /// The coordinate space to move or rotate in.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
