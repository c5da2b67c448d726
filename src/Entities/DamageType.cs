/*
 * Damage kinds, numbered from None at 0 through Fall at 6.
 */
namespace IXNOREN.Entities
{
    public enum DamageType
    {
        None = 0,
        Blunt = 1,
        Slash = 2,
        Chop = 3,
        Strike = 4,
        Fire = 5,
        Fall = 6,
    }
}
