// Stand-in for UnityEngine.UI's Text: keeps its text; no font lays it out or draws it, so it takes no height.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;

        /// <summary>The height the laid-out text would need: 0, as no font lays it out here.</summary>
        public virtual float preferredHeight => 0f;
    }
}
