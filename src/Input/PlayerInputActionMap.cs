/*
 * Holds the Player action map's name and each action's name as string constants, so that code
 * refers to actions by one shared spelling.
 */
namespace IXNOREN.Input
{
    public static class PlayerInputActionMap
    {
        /// <summary>
        /// Name is the action map's own name; the constants below name actions inside that map.
        /// </summary>
        public const string Name = "Player";
        
        // Actions
        public const string Move = "Move";
        public const string Point = "Point";
        public const string Look = "Look";
        public const string LookGamepad = "LookGamepad";
        public const string Click = "Click";
        public const string AltClick = "AltClick";
        public const string Attack = "Attack";
        public const string Block = "Block";
        public const string Run = "Run";
        public const string Scroll = "Scroll";
        public const string Jump = "Jump";
        public const string Pause = "Pause";
        /// <summary>
        /// Constant names and strings differ here: ToggleMode holds ToggleBuildMode and Destroy
        /// holds DestroyBuildable, and the string is the action's actual name.
        /// </summary>
        public const string ToggleMode = "ToggleBuildMode";
        public const string Destroy = "DestroyBuildable";
        public const string CopyBuildable = "CopyBuildable";
        public const string Interact = "Interact";
        /// <summary>
        /// HotKey1 to HotKey8 are eight distinct actions, one per key string.
        /// </summary>
        public const string HotKey1 = "HotKey1";
        public const string HotKey2 = "HotKey2";
        public const string HotKey3 = "HotKey3";
        public const string HotKey4 = "HotKey4";
        public const string HotKey5 = "HotKey5";
        public const string HotKey6 = "HotKey6";
        public const string HotKey7 = "HotKey7";
        public const string HotKey8 = "HotKey8";
        public const string OpenBuildMenu = "OpenBuildMenu";
        public const string OpenInventory = "OpenInventory";
        public const string CloseMenu = "CloseMenu";
        public const string CancelDrag = "CancelDrag";
        public const string ToggleDevDisplay = "ToggleDevDisplay";
        public const string ToggleWeapon = "ToggleWeapon";
        public const string TargetLock = "TargetLock";
    }
}
