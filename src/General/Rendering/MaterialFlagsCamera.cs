/*
 * Sets up a camera that follows the primary camera's view and renders it into TargetTexture with a
 * material-flags replacement shader.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using IXNOREN.Utils;
    using IXNOREN.General.Rendering.RenderFeature;
    public sealed class MaterialFlagsCamera : IXNORENBehaviour
    {
        private const string ReplacementShaderName = "IXNOREN/Replacement/MaterialFlags";

        public RenderTexture TargetTexture;

        private Camera MaterialFlagsCaptureCamera;

        private Shader ReplacementShader;


        private void Start()
        {
            this.MaterialFlagsCaptureCamera = this.gameObject.GetOrAddComponent<Camera>();

            var primaryCamera = CameraUtils.GetPrimaryCamera();
            // CopyFrom runs before TargetTexture is assigned, so the values copied from the
            // primary camera do not override this camera's target.
            this.MaterialFlagsCaptureCamera.CopyFrom(primaryCamera);
            // Parenting at zero offset and identity rotation keeps this camera on the primary
            // camera's exact view as it moves.
            this.MaterialFlagsCaptureCamera.transform.parent = primaryCamera.transform;
            this.MaterialFlagsCaptureCamera.transform.localPosition = Vector3.zero;
            this.MaterialFlagsCaptureCamera.transform.localRotation = Quaternion.identity;

            this.MaterialFlagsCaptureCamera.targetTexture = this.TargetTexture;

            this.ReplacementShader = Shader.Find(ReplacementShaderName);
            // Only shaders carrying a "MaterialFlags" tag are replaced; objects without that tag
            // are not drawn by this camera.
            this.MaterialFlagsCaptureCamera.SetReplacementShader(this.ReplacementShader, "MaterialFlags");
        }

        private void Capture() => this.MaterialFlagsCaptureCamera.RenderWithShader(this.ReplacementShader, "MaterialFlags");

        private void TriggerMaterialFlagCapture() => MaterialFlagsPass.TriggerDebugSaveOfTexture = true;
    }
}
