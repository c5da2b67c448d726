/*
 * Which secondary action bar shows: none, build or terraform.
 */
namespace IXNOREN.UI
{
    public enum SecondaryActionBarType
    {
        None,
        BuildMode,
        TerraformMode,
    }
}
