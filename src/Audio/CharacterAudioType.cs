/*
 * Character sound kinds grouped by thousands: footsteps per surface from 1001, the unarmed attack
 * at 2000 and fall landings from 3000.
 */
namespace IXNOREN.Audio
{
    public enum CharacterAudioType
    {
        Unknown,

        FootstepDirt = 1001,
        FootstepMetal = 1002,
        FootstepRock = 1003,
        FootstepWood = 1004,
        FootstepWater = 1005,

        UnarmedAttack = 2000,
        
        FallLandingGround = 3000,
        FallLandingSplash = 3001,
        FallLandingWet = 3002,
    }
}
