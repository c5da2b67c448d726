// Stand-in for the Input System's InputControl<TValue>: a control of a device whose value is read
// with ReadValue. No device sends input here, so a control stays at its default value.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A control holding a value of TValue; always its default here.
    /// </summary>
    public abstract class InputControl<TValue> where TValue : struct
    {
        public TValue ReadValue() => default;
    }
}
