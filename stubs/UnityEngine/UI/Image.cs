// Stand-in for UnityEngine.UI's Image: keeps its colour and material (as a Graphic); draws nothing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }
}
