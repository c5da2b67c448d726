// Stand-in for UnityEngine.EventSystems' IPointerClickHandler: what handles a pointer click; whoever delivers one
// calls OnPointerClick with the pointer's data.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
