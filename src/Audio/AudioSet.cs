/*
 * Groups of audio assets, such as ambient, character, footstep and weapon sounds.
 */
namespace IXNOREN.Audio
{
    public enum AudioSet
    {
        Unknown,
        Ambient,
        Character,
        Footstep,
        Weapon,
        General,
        Interface,
    }
}
