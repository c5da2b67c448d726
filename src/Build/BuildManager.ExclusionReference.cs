/*
 * Turns this GameObject's collider and the Logic field into a new ExclusionArea, looking up the
 * collider once and reusing the cached one.
 */
using UnityEngine;

namespace IXNOREN.Build
{
    public class ExclusionReference : MonoBehaviour
    {
        public ExclusionArea.ExclusionLogic Logic;

        Collider Collider; // collider on this gameobject

        public ExclusionArea ToExclusionArea()
        {
            if(!FetchCollider())
            {
                // With no collider on this GameObject, no area can be built.
                return null;
            }

            return new ExclusionArea() {Collider = Collider, Logic = this.Logic};
        }

        private bool FetchCollider()
        {//Caches the collider found on this gameobject
            Collider = Collider != null ? Collider : gameObject.GetComponent<Collider>();
            return Collider != null;
        }
    }
}
