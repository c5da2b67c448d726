// Stand-in for the Input System's Pointer: a device with a screen position.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A device with a position in screen pixels.
    /// </summary>
    public class Pointer : InputDevice
    {
        public Vector2Control position { get; } = new Vector2Control();
    }
}
