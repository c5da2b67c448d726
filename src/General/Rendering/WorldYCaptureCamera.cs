/*
 * A follow camera variant with helpers that report whether a camera, given directly or through
 * rendering data, carries this component.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using UnityEngine.Rendering.Universal;
    using IXNOREN.Utils;

    /// <inheritdoc/>
    public sealed class WorldYCaptureCamera : OrthographicFollowCamera
    {
        public static bool IsWorldYCamera(Camera camera) => camera?.gameObject?.HasComponent<WorldYCaptureCamera>() == true;

        public static bool IsWorldYCamera(in RenderingData renderingData) => IsWorldYCamera(renderingData.cameraData.camera);
    }
}
