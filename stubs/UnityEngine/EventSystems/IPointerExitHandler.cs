// Stand-in for UnityEngine.EventSystems' IPointerExitHandler: what handles a pointer exit; whoever delivers one
// calls OnPointerExit with the pointer's data.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
