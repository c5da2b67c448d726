// Stand-in for UnityEngine's LightType.
namespace UnityEngine
{
    public enum LightType
    {
        Directional = 1,
        Point = 2
    }
}
