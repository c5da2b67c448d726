/*
 * Reasons a combat ends; Died is the zero value and so the default.
 */
namespace IXNOREN.Combat
{
    public enum CombatEndReason
    {
        Died,
        Destroyed,
        Unloaded,
        OutOfRange,
        Aborted
    }
}
