// Stand-in for the Input System's InputControl<TValue>: a control of a device whose value is read
// with ReadValue. No device sends input here: the host sets the value (SetValue, not Unity API; the
// start moves the mouse's position when it points at an object).
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A control holding a value of TValue, its default until the host sets one.
    /// </summary>
    public abstract class InputControl<TValue> where TValue : struct
    {
        private TValue Value;

        public TValue ReadValue() => Value;

        /// <summary>Host-side: sets the control's value.</summary>
        public void SetValue(TValue value) => Value = value;
    }
}
