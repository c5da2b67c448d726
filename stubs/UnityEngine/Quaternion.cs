// Stand-in for UnityEngine's Quaternion (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Quaternion
    {
    }
}
