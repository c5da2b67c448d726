// Stand-in for UnityEngine's ScriptableObject (skeleton: its owner fills in the members the game calls).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
