// Stand-in for UnityEngine's ForceMode: how a force given to a Rigidbody would be applied.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }
}
