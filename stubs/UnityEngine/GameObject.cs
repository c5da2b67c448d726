// Stand-in for UnityEngine's GameObject (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
    }
}
