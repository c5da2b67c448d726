/*
 * Surface materials numbered from None at 0, with Water set apart at 1000.
 */
namespace IXNOREN.Entities
{
    public enum SurfaceMaterial
    {
        None = 0,
        Wood = 1,
        Stone = 2,
        Metal = 3,
        Soil = 4,
        Sand = 5,
        Flesh = 6,
        Crystal = 7,
        Vegetation = 8,
        Water = 1000
    }
}
