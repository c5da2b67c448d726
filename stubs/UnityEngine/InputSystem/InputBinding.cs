// Stand-in for the Input System's InputBinding: a control bound to an action, and its display
// string for showing the key to the player. No device binds here, so no binding is ever made.
namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A binding of an action to a control; here always the empty binding.
    /// </summary>
    public struct InputBinding
    {
        /// <summary>
        /// Flags that turn off parts of the default display string.
        /// </summary>
        public enum DisplayStringOptions
        {
            DontIncludeInteractions
        }

        /// <summary>
        /// The bound control's name; empty, as nothing is bound.
        /// </summary>
        public string ToDisplayString(DisplayStringOptions options = default)
        {
            return string.Empty;
        }
    }
}
