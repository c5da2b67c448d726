/*
 * Surface wetness: dry, moist, or the surface is water itself.
 */
namespace IXNOREN.Entities
{
    public enum SurfaceMoistness
    {
        Dry,
        Moist,
        ItsWater
    }
}
