namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Defines the way that a flatten operation generates the height that will be applied.
    /// </summary>
    public enum FlattenType
    {
        /// <summary>
        /// Unknown/Unassigned generation type.
        /// </summary>
        None,

        /// <summary>
        /// World space height that is passed in at the center of the operation will be used.
        /// </summary>
        Origin,

        /// <summary>
        /// Sample the source texture for the shape height and use that output to fill the operation.
        /// </summary>
        Source
    }
}
