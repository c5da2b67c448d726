// Stand-in for UnityEngine's Vector3Int (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public struct Vector3Int
    {
    }
}
