/*
 * Shows the current input mode in a label whenever the input system reports a mode switch.
 */
using IXNOREN.Input;
using TMPro;

namespace IXNOREN.UI
{
    public sealed class InputInfoController : IXNORENBehaviour
    {
        public TextMeshProUGUI Text;
        private const string Template = "Input Mode: {0}";

        private void Start()
        {
            Systems.Input.InputModeSwitchEvent += OnInputModeSwitch;
        }

        private void OnDestroy()
        {
            Systems.Input.InputModeSwitchEvent -= OnInputModeSwitch;
        }

        private void OnInputModeSwitch(InputMode from, InputMode to)
        {
            // Entering the menu shows the mode being left, so the label keeps naming the last
            // non-menu mode.
            var mode = (to != InputMode.Menu) ? to : from;
            Text.text = string.Format(Template, mode);
        }
    }
}
