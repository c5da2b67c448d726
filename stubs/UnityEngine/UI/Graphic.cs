// Stand-in for UnityEngine.UI's Graphic: keeps its colour and material; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }

        /// <summary>The RectTransform of its object.</summary>
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }
}
