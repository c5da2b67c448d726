/*
 * Combat display style: none, standard or boss.
 */
namespace IXNOREN.UI
{
    public enum CombatDisplayStyle
    {
        None,
        Standard,
        Boss
    }
}
