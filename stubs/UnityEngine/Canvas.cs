// Stand-in for UnityEngine's Canvas: the root of a UI; draws nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
