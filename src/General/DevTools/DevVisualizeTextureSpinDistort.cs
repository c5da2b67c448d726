/*
 * Holds a single RawImage reference, set in the inspector, as a preview target.
 */
namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeTextureSpinDistort : UnityEngine.MonoBehaviour {
        public UnityEngine.UI.RawImage PreviewTarget;
    }
}
