/*
 * Precipitation kind: none or rain.
 */
namespace IXNOREN.World
{
    public enum PrecipitationType
    {
        None,
        Rain
    }
}
