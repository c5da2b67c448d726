namespace IXNOREN.UI
{
    /// <summary>
    /// These enums are used to represent internal views used by the player.  These need to be somehow mapped to an actual
    /// view instance at runtime.
    /// </summary>
    public enum PredefinedView
    {
        /// <summary>
        /// Default initialization value.
        /// </summary>
        Unknown,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton1,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton2,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton3,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton4,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton5,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton6,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton7,
        
        /// <summary>
        /// An action bar button view used in Player.GameMode.cs that can contain any type of resource.  Primary action
        /// bar.
        /// </summary>
        GameModeActionBarButton8,

        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton1,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton2,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton3,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton4,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton5,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton6,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton7,
        
        /// <summary>
        /// An action bar button view used in BuildMenu.cs that can contain buildable resources.  Secondary action bar.
        /// </summary>
        BuildModeActionBarButton8,

        /// <summary>
        /// The view used for the Raise button in TerraformIconController.cs to generate GuiResource instances.
        /// </summary>
        TerraformModeActionBarButtonRaise,

        /// <summary>
        /// The view used for the Lower button in TerraformIconController.cs to generate GuiResource instances.
        /// </summary>
        TerraformModeActionBarButtonLower,

        /// <summary>
        /// The view used for the Flatten button in TerraformIconController.cs to generate GuiResource instances.
        /// </summary>
        TerraformModeActionBarButtonFlatten,
    }
}
