/*
 * Lists the game menu pages and maps each one to the screen Id that its GuiScreenBehaviour
 * reports.
 */
namespace IXNOREN.UI
{
    public static class GameMenuScreens
    {
        public enum GameMenuScreen
        {
            Unknown,
            Build,
            Inventory,
            System,
        }

        public static string ToScreenId( this GameMenuScreen screen )
        {
            // Build and Inventory match the Ids of BuildMenuScreen and InventoryScreen. Unknown
            // and System both map to "PauseMenu".
            return screen switch
            {
                GameMenuScreen.Build     => "BuildMenu",
                GameMenuScreen.Inventory => "PlayerInventory",
                _                        => "PauseMenu",
            };
        }
    }
}
