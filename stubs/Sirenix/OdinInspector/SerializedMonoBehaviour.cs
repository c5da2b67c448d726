// Stand-in for Odin Inspector's SerializedMonoBehaviour: a MonoBehaviour whose fields Odin's serializer
// would save; here nothing extra is serialized.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// A MonoBehaviour base; Odin's extra serialization is not carried over.
    /// </summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
