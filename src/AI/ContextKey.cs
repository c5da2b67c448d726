/*
 * Names the context entries kept under the AI namespace, such as targets, positions, sight and
 * combat flags.
 */
namespace IXNOREN.AI
{
    public enum ContextKey
    {
        None,
        TargetObject,
        TargetPosition,
        NearbyEntities,
        NearbyItems,
        LastValidPosition,
        LastTargetPosition,
        IsTargetInSight,
        IsInCombat,
    }
}
