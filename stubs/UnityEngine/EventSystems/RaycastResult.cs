// Stand-in for UnityEngine.EventSystems' RaycastResult: the object a raycast into the UI hit.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
