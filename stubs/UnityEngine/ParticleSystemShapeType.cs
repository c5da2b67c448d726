// Stand-in for UnityEngine's ParticleSystemShapeType: the shape particles would be emitted from (values as the engine's).
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone = 4,
        Box = 5
    }
}
