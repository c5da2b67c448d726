// Stand-in for the Input System's InputSystem class: adding devices, which become current.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Adds devices; an added device becomes the current one of its kind.
    /// </summary>
    public static class InputSystem
    {
        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            device.MakeCurrent();
            return device;
        }
    }
}
