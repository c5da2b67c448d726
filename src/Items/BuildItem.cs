/*
 * A weapon item whose secondary mode is always Build.
 */
namespace IXNOREN.Items
{
    public sealed class BuildItem : WeaponItem
    {
        public override WeaponSecondaryMode SecondaryMode => WeaponSecondaryMode.Build;
    }
}
