/*
 * Character groupings; only Player is defined beyond None.
 */
namespace IXNOREN.Entities.Character
{
    public enum CharacterGroup
    {
        None,
        Player
    }
}
