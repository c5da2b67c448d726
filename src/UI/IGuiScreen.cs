using IXNOREN.Input;

namespace IXNOREN.UI
{
    /// <summary>
    /// Define a GUI screen.
    /// </summary>
    public interface IGuiScreen
    {
        /// <summary>
        /// The unique identifier of this screen.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The input mode override to use when this screen is opened.
        /// </summary>
        public InputMode InputOverride { get; }

        /// <summary>
        /// The hotkey that will toggle this screen.
        /// </summary>
        public string Hotkey { get; }

        /// <summary>
        /// Called when the screen opens.
        /// </summary>
        public void OnOpen();

        /// <summary>
        /// Called when the screen closes.
        /// </summary>
        public void OnClose();

        /// <summary>
        /// Called when the screen first gains input focus, either by being opened or when the user clicks on it.
        /// </summary>
        public void OnGainFocus();

        /// <summary>
        /// Called when the screen first loses input focus, either by closing or when the input focus shifts to another
        /// screen.
        /// </summary>
        public void OnLoseFocus();
    }
}
