/*
 * Kinds of attack motion, Slash or Strike, with None as the default.
 */
namespace IXNOREN.Animation
{
    public enum AttackStyle
    {
        None,
        Slash,
        Strike
    }
}
