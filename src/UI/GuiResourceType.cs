namespace IXNOREN.UI
{
    /// <summary>
    /// Represents a GUI resource type.
    /// </summary>
    public enum GuiResourceType
    {
        /// <summary>
        /// No type specified.
        /// </summary>
        Unknown,

        /// <summary>
        /// Represents an Ability.
        /// </summary>
        Ability,

        /// <summary>
        /// Represents a buildable.
        /// </summary>
        Buildable,

        /// <summary>
        /// Represents a build set that will contain buildable resources.
        /// </summary>
        BuildSet,

        /// <summary>
        /// Represents an item.
        /// </summary>
        Item,

        /// <summary>
        /// Represents a terraform operation type.
        /// </summary>
        Terraform,
    }
}
