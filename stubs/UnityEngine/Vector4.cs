// Stand-in for UnityEngine's Vector4 (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Vector4
    {
    }
}
