// Stand-in for UnityEngine.Events' UnityAction delegate, the listener of UnityEvents. Nothing here
// calls it: it keeps the namespace UnityEngine.Events, which src/Audio/AudioEvents.cs names in a
// using.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
