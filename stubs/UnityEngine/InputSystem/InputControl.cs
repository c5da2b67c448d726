// Stand-in for the Input System's InputControl and InputControl<TValue>: a named control of a
// device whose value is read with ReadValue.
//
// Host-side API, not Unity's: InputControl<TValue>.SetValue(value) sets what ReadValue returns,
// e.g. Mouse.current.position.SetValue(new Vector2(x, y)) to move the pointer.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named control; a device is itself a control.
    /// </summary>
    public abstract class InputControl
    {
        public string name { get; internal set; }

        public InputDevice device { get; internal set; }
    }

    /// <summary>
    /// A control holding a value of TValue, default until the host sets it.
    /// </summary>
    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        private TValue Value;

        public TValue ReadValue() => Value;

        /// <summary>
        /// Host-side, not Unity's: sets the control's value.
        /// </summary>
        public void SetValue(TValue value)
        {
            Value = value;
        }
    }
}
