/*
 * Weapon sounds for sheathing, unsheathing and attacking, then struck-material sounds from 1001.
 */
namespace IXNOREN.Audio
{
    public enum WeaponAudioType
    {
        Unknown,
        Sheathed,
        Unsheathed,
        Attack,
        StruckWood = 1001,
        StruckRock = 1002,
        StruckMetal = 1003,
        StruckFlesh = 1004
    }
}
