// Stand-in for UnityEngine.UI's RawImage: keeps its texture, colour and material; draws nothing.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
