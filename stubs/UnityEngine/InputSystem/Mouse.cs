// Stand-in for the Input System's Mouse: the current mouse and its position.
//
// As in Unity, Mouse.current is null until a mouse is added: the host calls
// InputSystem.AddDevice<Mouse>().
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A pointer device; current is the mouse added or made current last, null while there is
    /// none.
    /// </summary>
    public class Mouse : Pointer
    {
        public static Mouse current { get; private set; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }
    }
}
