namespace IXNOREN.Items
{
    /// <summary>
    /// Determines what the left button should do when using a weapon.
    /// </summary>
    public enum WeaponSecondaryMode
    {
        /// <summary>
        /// Left button attacks.
        /// </summary>
        None,
        /// <summary>
        /// Left button performs a build action.
        /// </summary>
        Build,
        /// <summary>
        /// Left button performs a terraform action.
        /// </summary>
        Terraform
    }
}
