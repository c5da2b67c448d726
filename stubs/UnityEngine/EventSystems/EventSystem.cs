// Stand-in for UnityEngine.EventSystems' EventSystem: the current one, which the last one enabled becomes (or
// which is set). Nothing is drawn, so its raycasts into the UI find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>Empties raycastResults: nothing drawn, so nothing under the pointer.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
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
