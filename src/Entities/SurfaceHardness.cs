/*
 * Surface hardness levels, from None at 0 to High at 3.
 */
namespace IXNOREN.Entities
{
    public enum SurfaceHardness
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
