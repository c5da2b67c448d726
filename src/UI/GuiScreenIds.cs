namespace IXNOREN.UI
{
    /// <summary>
    /// Acts as a registry of GuiScreen IDs.
    /// </summary>
    public static class GuiScreenIds
    {
        /// <summary>
        /// Pause menu GuiScreen ID.
        /// </summary>
        public const string PauseMenu = "PauseMenu";

        /// <summary>
        /// Tooltips GuiScreen ID.
        /// </summary>
        public const string Tooltips = "Tooltips";

        /// <summary>
        /// Player Inventory GuiScreen ID.
        /// </summary>
        public const string PlayerInventory = "PlayerInventory";

        /// <summary>
        /// Build Menu GuiScreen ID.
        /// </summary>
        public const string BuildMenu = "BuildMenu";
    }
}
