// Stand-in for the Input System's InputActionPhase: where an action is in its started, performed,
// canceled cycle.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Disabled until the action is enabled, then Waiting until actuated.
    /// </summary>
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }
}
