namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// Raise, Lower and Flatten match the terraform action bar buttons.
    /// </summary>
    public enum TerraformMode
    {
        /// <summary>
        /// Unassigned default mode.
        /// </summary>
        None,
        
        /// <summary>
        /// Raise terrain.
        /// </summary>
        Raise,
        
        /// <summary>
        /// Lower terrain.
        /// </summary>
        Lower,
        
        /// <summary>
        /// Flatten terrain.
        /// </summary>
        Flatten
    }
}
