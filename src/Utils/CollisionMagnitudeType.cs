/*
 * Collision magnitude classes, from None through ExtraLarge.
 */
namespace IXNOREN.Utils
{
    public enum CollisionMagnitudeType
    {
        None,
        Small,
        Medium,
        Large,
        ExtraLarge
    }
}
