/*
 * Buildable sets, numbered explicitly from 0: Basic, Wood and General.
 */
namespace IXNOREN.Build
{
    public enum BuildSet
    {
        Basic = 0,
        Wood = 1,
        General = 2,
    }
}
