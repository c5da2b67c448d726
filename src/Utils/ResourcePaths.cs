namespace IXNOREN.Utils
{
    /// <summary>
    /// Provides a list of constants relating to project paths.
    /// </summary>
    /// <remarks>If structure of the file system for the project changes, only the paths in this class would need
    /// modifying.</remarks>
    public static class ResourcePaths
    {
        /// <summary>
        /// Relative path to the Animations folder.
        /// </summary>
        public const string Animations = "Animations";

        /// <summary>
        /// Relative path to the Audio folder.
        /// </summary>
        public const string Audio = "Audio";

        /// <summary>
        /// Relative path to the Materials folder.
        /// </summary>
        public const string Materials = "Materials";

        /// <summary>
        /// Relative path to the Models folder.
        /// </summary>
        public const string Models = "Models";

        /// <summary>
        /// Relative path to the Shaders folder.
        /// </summary>
        public const string Shaders = "Shaders";

        /// <summary>
        /// Relative path to the Text folder.
        /// </summary>
        public const string Text = "Text";

        /// <summary>
        /// Relative path to the UI icons folder.
        /// </summary>
        public const string UiIcons = "Textures/UI/Icons";

        /// <summary>
        /// The relative path to the UI buildable icons folder.
        /// </summary>
        public const string UiBuildableIcons = "Textures/UI/Icons/Buildables";
    }
}
