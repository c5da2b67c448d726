// Stand-in for the Input System's InputBinding: a control path bound to an action, and its display
// string for showing the key to the player.
using System;
using System.Text;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A control path such as "&lt;Keyboard&gt;/space" bound to an action. The display string is made
    /// from the path's control name, split into capitalised words ("leftShift" gives "Left Shift").
    /// </summary>
    public struct InputBinding
    {
        /// <summary>
        /// Flags that turn off parts of the default display string.
        /// </summary>
        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontOmitDevice = 1 << 1,
            DontIncludeInteractions = 1 << 2,
            IgnoreBindingOverrides = 1 << 3
        }

        public InputBinding(string path, string action = null)
        {
            this.path = path;
            this.action = action;
        }

        public string path { get; set; }

        /// <summary>
        /// The name of the action the binding triggers.
        /// </summary>
        public string action { get; set; }

        /// <summary>
        /// The control's name in readable words, followed by " [Device]" with DontOmitDevice. The
        /// binding carries no interactions, so DontIncludeInteractions changes nothing.
        /// </summary>
        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var slash = path.LastIndexOf('/');
            var result = ToWords(slash >= 0 ? path.Substring(slash + 1) : path);

            var open = path.IndexOf('<');
            var close = path.IndexOf('>');
            if ((options & DisplayStringOptions.DontOmitDevice) != 0 && open >= 0 && close > open)
            {
                result += $" [{path.Substring(open + 1, close - open - 1)}]";
            }

            return result;
        }

        private static string ToWords(string controlName)
        {
            var words = new StringBuilder();
            for (var i = 0; i < controlName.Length; i++)
            {
                var c = controlName[i];
                if (i == 0)
                {
                    words.Append(char.ToUpperInvariant(c));
                }
                else if (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(controlName[i - 1])))
                {
                    words.Append(' ').Append(c);
                }
                else
                {
                    words.Append(c);
                }
            }

            return words.ToString();
        }
    }
}
