/*
 * A boat's turning direction: none, left or right.
 */
namespace IXNOREN.Entities.Vehicles
{
    public enum BoatTurningDirection
    {
        None,
        Left,
        Right
    }
}
