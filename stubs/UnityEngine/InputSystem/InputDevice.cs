// Stand-in for the Input System's InputDevice: a device that can be made the current one of its
// kind.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A device; MakeCurrent makes it the one its kind's current property returns.
    /// </summary>
    public class InputDevice
    {
        public virtual void MakeCurrent()
        {
        }
    }
}
