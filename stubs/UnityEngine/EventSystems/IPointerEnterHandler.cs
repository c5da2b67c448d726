// Stand-in for UnityEngine.EventSystems' IPointerEnterHandler: what handles a pointer enter; whoever delivers one
// calls OnPointerEnter with the pointer's data.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
