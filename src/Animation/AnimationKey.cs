/*
 * Numbers animation clips by body region: standing, sitting and reaction keys stay below 1000, leg
 * movement uses the 1000s with armed variants in 1100–1299, and arm actions use the 2000s.
 */
namespace IXNOREN.Animation
{
    public enum AnimationKey
    {
        None,

        // Standing
        StandingIdle = 1,

        // Sitting
        SitDownHigh = 10,
        /// <summary>
        /// Sitting keys put the phase in the tens digit (1 sit down, 2 idle, 3 stand) and the
        /// height in the ones digit (0 high to 3 ground), so SitIdleLow is 20 + 2 = 22.
        /// </summary>
        SitDownMedium = 11,
        SitDownLow = 12,
        SitDownGround = 13,
        SitIdleHigh = 20,
        SitIdleMedium = 21,
        SitIdleLow = 22,
        SitIdleGround = 23,
        SitStandHigh = 30,
        SitStandMedium = 31,
        SitStandLow = 32,
        SitStandGround = 33,

        // Combat reactions
        StaggerUnarmed = 40,
        /// <summary>
        /// Reactions keep the grip in the ones digit: 0 unarmed, 1 one-handed, 2 two-handed.
        /// </summary>
        StaggerOneHanded = 41,
        StaggerTwoHanded = 42,
        DazedUnarmed = 50,
        DazedOneHanded = 51,
        DazedTwoHanded = 52,

        // Legs
        WalkingForward = 1000,
        /// <summary>
        /// Walking and running use 0 forward, 1 backward, 2 left and 3 right; sprinting starts at
        /// 1015 and has no backward key.
        /// </summary>
        WalkingBackward = 1001,
        WalkingLeft = 1002,
        WalkingRight = 1003,
        RunningForward = 1010,
        RunningBackward = 1011,
        RunningLeft = 1012,
        RunningRight = 1013,
        SprintingForward = 1015,
        SprintingLeft = 1016,
        SprintingRight = 1017,
        SwimmingIdle = 1020,
        SwimmingForward = 1021,
        SwimmingBackward = 1022,
        SwimmingLeft = 1023,
        SwimmingRight = 1024,
        JumpStart = 1030,
        JumpMidAir = 1031,
        Falling = 1032,
        Landing = 1033,

        // Armed Movements
        WalkingForwardArmed1H = 1100,
        /// <summary>
        /// Armed keys add 100 for one-handed or 200 for two-handed to the leg key, so
        /// RunningLeftArmed2H is 1012 + 200.
        /// </summary>
        WalkingBackwardArmed1H = 1101,
        WalkingLeftArmed1H = 1102,
        WalkingRightArmed1H = 1103,
        RunningForwardArmed1H = 1110,
        RunningBackwardArmed1H = 1111,
        RunningLeftArmed1H = 1112,
        RunningRightArmed1H = 1113,
        WalkingForwardArmed2H = 1200,
        WalkingBackwardArmed2H = 1201,
        WalkingLeftArmed2H = 1202,
        WalkingRightArmed2H = 1203,
        RunningForwardArmed2H = 1210,
        RunningBackwardArmed2H = 1211,
        RunningLeftArmed2H = 1212,
        RunningRightArmed2H = 1213,
        StrafeLeft = 1220,
        StrafeRight = 1221,

        // Arms
        IdleArmedOneHanded = 2000,
        IdleArmedTwoHanded = 2001,
        Equipping = 2010,
        ArmOneHanded = 2050,
        ArmTwoHanded = 2051,
        ArmShield = 2052,
        DisarmOneHanded = 2060,
        DisarmTwoHanded = 2061,
        DisarmShield = 2062,
        AttackUnarmed = 2100,
        AttackOneHandedSlash = 2200,
        AttackOneHandedStrike = 2201,
        AttackTwoHandedSlash = 2300,
        AttackTwoHandedStrike = 2301,
        BlockUnarmed = 2400,
        BlockUnarmedHit = 2401,
        BlockOneHandedWeapon = 2410,
        BlockOneHandedWeaponHit = 2411,
        BlockOneHandedShield = 2420,
        BlockOneHandedShieldHit = 2421,
        BlockTwoHandedWeapon = 2430,
        BlockTwoHandedWeaponHit = 2431,
    }
}
