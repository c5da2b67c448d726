// Stand-in for UnityEngine's Component (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Component : Object
    {
    }
}
