// Stand-in for UnityEngine's Vector3 (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Vector3
    {
    }
}
