/*
 * Broad audio categories (ambient, effect, interface and music), with Unknown first.
 */
namespace IXNOREN.Audio
{
    public enum AudioCategory
    {
        Unknown,
        Ambient,
        Effect,
        Interface,
        Music
    }
}
