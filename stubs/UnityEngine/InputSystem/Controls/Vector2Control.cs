// Stand-in for the Input System's Vector2Control: a control reading a Vector2 (e.g. a pointer's
// position).
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// A control whose value is a Vector2.
    /// </summary>
    public class Vector2Control : InputControl<Vector2>
    {
    }
}
