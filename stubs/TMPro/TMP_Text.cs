// Stand-in for TextMeshPro's TMP_Text: the base of TextMeshPro texts; keeps its text, font size and
// font material (colour comes from Graphic); lays out and draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text's string, size and font material, kept as set.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;

        /// <summary>
        /// The point size; 36 until set, TextMeshPro's default size.
        /// </summary>
        public float fontSize { get; set; } = 36f;

        public virtual Material fontMaterial { get; set; }

        /// <summary>
        /// Nothing is laid out or drawn here, so the rendered text has no width.
        /// </summary>
        public float renderedWidth => 0f;
    }
}
