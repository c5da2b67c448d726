namespace IXNOREN.UI
{
    /// <summary>
    /// The current appearance state of a GuiIconButton.
    /// </summary>
    public enum GuiIconButtonState
    {
        /// <summary>
        /// Button is idle and displayed with the default, unhovered appearance.
        /// </summary>
        Idle,

        /// <summary>
        /// Button is hovered.  This could also display a text tooltip next to the button.
        /// </summary>
        Hovered,

        /// <summary>
        /// The button has been selected.  This is used to indicate that the button is currently active. Selection
        /// remains after the button is released.
        /// </summary>
        Selected
    }
}
