/*
 * Character animation layers for the base body, the arms and the head.
 */
namespace IXNOREN.Animation
{
    public enum CharacterLayer
    {
        Base,
        Arms,
        Head,
    }
}
