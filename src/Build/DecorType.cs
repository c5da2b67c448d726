/*
 * Kinds of decoration: platforms, light sources, chairs and beds.
 */
namespace IXNOREN.Build
{
    public enum DecorType
    {
        Unknown = 0,
        Platform = 1,
        LightSource = 2,
        Chair = 3,
        Bed = 4
    }
}
