// Stand-in for UnityEngine's LightShadows.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }
}
