// Stand-in for UnityEngine.UI's MaskableGraphic: a Graphic that a mask could clip; masks and draws nothing.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
