// Stand-in for UnityEngine's Object (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class Object
    {
    }
}
