// Stand-in for UnityEngine's QueryTriggerInteraction: whether a physics query reports triggers.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
