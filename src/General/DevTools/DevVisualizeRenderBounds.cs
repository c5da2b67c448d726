/*
 * Draws a wire box around this object's render bounds, green when CameraUtils finds the box within
 * the camera frustum and red otherwise. With EncapsulateChildren on, the bounds from
 * GetEntireRenderBounds replace the object's own MeshRenderer bounds. With it off and no
 * MeshRenderer present, nothing is drawn.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeRenderBounds : UnityEngine.MonoBehaviour {
        public bool EncapsulateChildren = true;
        public UnityEngine.Color ColorInFrustum = UnityEngine.Color.green;
        public UnityEngine.Color ColorOutFrustum = UnityEngine.Color.red;
        
        private void OnDrawGizmos() {
            var bounds = GetComponent<UnityEngine.MeshRenderer>()?.bounds;

            if (EncapsulateChildren) {
                bounds = gameObject.GetEntireRenderBounds();
            }

            if (bounds == null) {
                return;
            }

            if (CameraUtils.IsBoundsWithinFrustum(bounds.Value)) {
                UnityEngine.Gizmos.color = ColorInFrustum;
            }
            else {
                UnityEngine.Gizmos.color = ColorOutFrustum;
            }
            
            UnityEngine.Gizmos.DrawWireCube(bounds.Value.center, bounds.Value.size);
        }
    }
}
