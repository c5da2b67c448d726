/*
 * Actions an entity can request, from interacting, jumping and sitting to weapon handling,
 * vehicles and ragdoll; blocking is split into separate start and end actions.
 */
namespace IXNOREN.Entities
{
    public enum EntityActionType
    {
        None,
        Interact,
        Jump,
        Sit,
        LayDown,

        Equip,
        ArmWeapon,
        DisarmWeapon,
        ArmShield,
        DisarmShield,
        Attack,
        BlockStart,
        BlockEnd,
        EnterVehicle,
        ExitVehicle,
        Stagger,
        Daze,
        TargetLock,
        Ragdoll,
    }
}
