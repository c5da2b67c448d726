/*
 * Character size classes, ordered from Small at 0 to ExtraLarge at 3.
 */
namespace IXNOREN.Entities.Character
{
    public enum CharacterSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,
        ExtraLarge = 3
    }
}
