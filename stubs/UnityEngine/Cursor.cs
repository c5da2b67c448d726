// Stand-in for UnityEngine's Cursor: keeps whether the cursor shows and how it is locked.
namespace UnityEngine
{
    /// <summary>
    /// The mouse cursor's visibility and lock state.
    /// </summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }
}
