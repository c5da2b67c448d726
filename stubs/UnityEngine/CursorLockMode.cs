// Stand-in for UnityEngine's CursorLockMode.
namespace UnityEngine
{
    /// <summary>
    /// How the mouse cursor is held.
    /// </summary>
    public enum CursorLockMode
    {
        None = 0,
        Confined = 2
    }
}
