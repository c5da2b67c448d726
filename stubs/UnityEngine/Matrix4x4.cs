// Stand-in for UnityEngine's Matrix4x4 (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Matrix4x4
    {
    }
}
