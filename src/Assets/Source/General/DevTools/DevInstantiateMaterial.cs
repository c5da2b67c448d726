/*
 * At start, gives this object's MeshRenderer its own material copy, so edits stay local.
 */
using UnityEngine;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevInstantiateMaterial : MonoBehaviour
    {
        private void Start()
        {
            var mr = GetComponent<MeshRenderer>();
            if(mr != null) { mr.material = Instantiate(mr.material); }
        }
    }
}
