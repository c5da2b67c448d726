// Stand-in for the Input System's InputActionType: how an action turns value changes into phases.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Value: started when actuated, performed on each change, canceled back at default. Button:
    /// started and performed when pressed, canceled when released. PassThrough: performed on every
    /// change, back to default too, never started or canceled.
    /// </summary>
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }
}
