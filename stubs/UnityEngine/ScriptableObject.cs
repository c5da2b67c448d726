// Stand-in for UnityEngine's ScriptableObject: the base of data assets; CreateInstance (used by the
// start to make the input asset) makes a new one, Instantiate copies one as it does any other object.
namespace UnityEngine
{
    /// <summary>
    /// Base class for data objects that live outside GameObjects.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}
