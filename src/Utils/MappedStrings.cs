/*
 * Supported locales (English only) and keys for localized strings, such as terraform failure
 * messages.
 */
namespace IXNOREN.Utils
{
    public enum Locale
    {
        EN, // English - set as default
    }

    public enum LocalizedStringKey
    {
        None,
        TerraformFailSteepness,
        TerraformFailBlocked,
        Ignite,
        Extinguish,
        Open,
        Close
    }
}
