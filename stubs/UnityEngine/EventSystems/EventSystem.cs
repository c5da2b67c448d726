// Stand-in for UnityEngine.EventSystems' EventSystem: the current one, which the last one enabled becomes (or
// which is set), and its raycast into the UI. Nothing is drawn to hit-test here, so the host says what the
// pointer is over (PointedObject, not Unity API: the start's "point" command sets it); RaycastAll gives that
// object, when it is active, and its active parents, topmost first.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>Host-side: the UI object under the pointer, or null for none.</summary>
        public static GameObject PointedObject { get; set; }

        /// <summary>Fills raycastResults with the pointed object and its parents, nearest first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (PointedObject == null || !PointedObject.activeInHierarchy)
            {
                return;
            }
            for (Transform hit = PointedObject.transform; hit != null; hit = hit.parent)
            {
                raycastResults.Add(new RaycastResult { gameObject = hit.gameObject });
            }
        }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
