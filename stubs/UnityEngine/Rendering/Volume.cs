// Stand-in for UnityEngine.Rendering's Volume: keeps its profile; blends and renders nothing.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }
}
