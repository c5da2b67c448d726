// Stand-in for UnityEngine.EventSystems' PointerEventData: the pointer data an event carries, as set by whoever
// raises it.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }

        public int pointerId { get; set; }

        /// <summary>The pointer's screen position in pixels.</summary>
        public Vector2 position { get; set; }
    }
}
