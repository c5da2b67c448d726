/*
 * Character states are numbered so that each value's range shows its group: general 0–999, legs
 * 1000–1999, arms 2000–2999 and player-only 10000–10999, matching the bounds in the range
 * constants.
 */
namespace IXNOREN.Entities.State.Character
{
    public enum CharacterStateMachineType
    {
        Base,
        Arms
    }
    public enum CharacterStateType
    {
        Idle = 0,
        Dying = 1,


        Staggered = 20,
        Dazed = 21,

        Walking = 1000,
        Running = 1001,
        Jumping = 1002,
        Falling = 1003,
        Landing = 1004,
        Swimming = 1005,
        Sitting = 1006,
        LayingDown = 1007,

        ArmsIdle = 2000,
        Equipping = 2001,
        

        Attacking = 2100,

        ArmWeapon = 2200,
        ArmShield = 2201,

        DisarmWeapon = 2250,
        DisarmShield = 2251,
        Blocking = 2300,

        Sprinting = 10000,
        Vehicle = 10001,
    }

    /// <summary>
    /// Each pair marks one group's first and last value; Sprinting at 10000 equals
    /// PlayerSpecificStart, so it is not a leg value.
    /// </summary>
    public static class CharacterStateTypeRanges
    {
        public const int GeneralStart = 0;
        public const int GeneralEnd = 999;

        public const int LegStart = 1000;
        public const int LegEnd = 1999;

        public const int ArmStart = 2000;
        public const int ArmEnd = 2999;

        public const int PlayerSpecificStart = 10000;
        public const int PlayerSpecificEnd = 10999;
    }
}
