// Stand-in for UnityEngine's MonoBehaviour (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
