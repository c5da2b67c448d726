// Stand-in for UnityEngine's ScriptableObject: the base of data assets; the game calls none of its
// members, Instantiate copies one as it does any other object.
namespace UnityEngine
{
    /// <summary>
    /// Base class for data objects that live outside GameObjects.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
