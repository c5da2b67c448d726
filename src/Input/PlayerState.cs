/*
 * Player state: normal or build.
 */
namespace IXNOREN.Input
{
    public enum PlayerState
    {
        Normal,
        Build
    }
}
