// Stand-in for UnityEngine's ParticleSystemShapeType: the shape particles would be emitted from (values as the engine's).
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5
    }
}
