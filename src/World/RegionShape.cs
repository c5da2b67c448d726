/*
 * Region shapes: sphere, cube or circle, with Sphere as the default.
 */
namespace IXNOREN.World
{
    public enum RegionShape
    {
        Sphere,
        Cube,
        Circle
    }
}
