// Stand-in for UnityEngine.EventSystems' BaseEventData: the event system an event belongs to.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            EventSystem = eventSystem;
        }
    }
}
