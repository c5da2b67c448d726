/*
 * Kinds of buildable pieces, from foundations and walls to decorations and doors.
 */
namespace IXNOREN.Build
{
    public enum BuildType
    {
        Unknown = 0,
        Foundation = 1,
        Floor = 2,
        Wall = 3,
        Roof = 4,
        Decoration = 5,
        Beam = 6,
        Door = 7,
    }
}
