/*
 * Marks a mesh for outlining. Each instance registers with OutlinePass on Start and unregisters on
 * destroy, carrying an outline color, highlight color and thickness. Static helpers add, remove or
 * recolor these components across a hierarchy.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using IXNOREN.General.Rendering.RenderFeature;
    using IXNOREN.Utils;

    public sealed class OutlineRenderer : IXNORENBehaviour
    {
        public MeshFilter MeshFilter { get; private set; }

        public Color OutlineColor = Color.white;
        public Color HighlightColor = Colors.Nothing;
        public float OutlineThickness = 3f;

        private void Start()
        {
            this.MeshFilter = this.GetComponent<MeshFilter>();
            OutlinePass.AddOutlineRenderer(this);
        }

        private void OnDestroy() => OutlinePass.RemoveOutlineRenderer(this);

        public static void EnableOutlineOn(GameObject go, Color outlineColor, float outlineThickness = 3f)
        {
            // A null GameObject returns early.
            var meshRenderers = go?.GetComponentsInChildren<MeshRenderer>();
            if (meshRenderers == null) return;

            foreach (var renderer in meshRenderers)
            {
                // Existing components are reused, so calling this again only updates their color
                // and thickness.
                var outlineRenderer = renderer.gameObject.GetOrAddComponent<OutlineRenderer>();
                outlineRenderer.OutlineColor = outlineColor;
                outlineRenderer.OutlineThickness = outlineThickness;
            }
        }

        public static void DisableOutlineOn(GameObject go)
        {
            var outlineRenderers = go?.GetComponentsInChildren<OutlineRenderer>();
            if (outlineRenderers == null) return;

            // Destroying the component triggers its OnDestroy, which removes it from OutlinePass.
            foreach (var renderer in outlineRenderers) Destroy(renderer);
        }

        public static void CascadeOutlineChange(GameObject go, Color outlineColor)
        {
            var outlineRenderers = go?.GetComponentsInChildren<OutlineRenderer>();
            if(outlineRenderers == null) return;

            // Only the color changes; thickness keeps its current value.
            foreach(var renderer in outlineRenderers) renderer.OutlineColor = outlineColor;
        }
    }
}
