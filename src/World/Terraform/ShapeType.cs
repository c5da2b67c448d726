namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Defines different shapes for terraform operations.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Unassigned default type.    
        /// </summary>
        None,

        /// <summary>
        /// Circle shaped operation.
        /// </summary>
        Circle,
    }
}
