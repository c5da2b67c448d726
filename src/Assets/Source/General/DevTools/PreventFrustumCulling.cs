/*
 * Keeps a renderer from being frustum culled by moving its bounds each frame into the main
 * camera's view.
 */
using UnityEngine;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class PreventFrustumCulling : MonoBehaviour
    {
        public MeshRenderer Renderer;
        private void Start()
        {
            Renderer = Renderer ?? GetComponent<MeshRenderer>();
        }
        private void Update()
        {
            if (Camera.main == null || Renderer == null) return;

            var bounds = Renderer.bounds;
            // Example: near 0.3 and far 1000 put the 0.2-unit box 499.85 units straight ahead of
            // the camera.
            bounds.center = Camera.main.transform.position + Camera.main.transform.forward * (Camera.main.farClipPlane - Camera.main.nearClipPlane) * 0.5f;
            bounds.extents = new Vector3(0.1f, 0.1f, 0.1f); // or some small size
            Renderer.bounds = bounds; // just to trigger internal frustum re-evaluation
        }
    }
}
