/*
 * How a consumable's effect applies: a flat amount, a percent of base, or a percent of current.
 */
namespace IXNOREN.Items
{
    public enum ConsumableEffectType
    {
        None,
        Flat,
        PercentBase,
        PercentCurrent
    }
}
