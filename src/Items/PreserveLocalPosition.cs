using UnityEngine;

namespace IXNOREN.Items
{
    public sealed class PreserveLocalPosition : MonoBehaviour
    {
        /// <summary>
        /// The local position recorded in Awake.
        /// </summary>
        private Vector3 OriginalLocalPosition;
        
        private void Awake()
        {
            // Awake runs once, so the position first seen is the one restored on every later
            // disable.
            OriginalLocalPosition = transform.localPosition;
        }

        private void OnDisable()
        {
            // Undoes any local movement made while the object was active, each time it is
            // disabled.
            transform.localPosition = OriginalLocalPosition;
        }
    }
}
