/*
 * Movement input style: freeform, or locked onto a target.
 */
namespace IXNOREN.Input
{
    public enum MovementInputStyle
    {
        Freeform,
        TargetLocked
    }
}
