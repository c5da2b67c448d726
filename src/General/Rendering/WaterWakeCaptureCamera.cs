/*
 * A follow camera for water wakes that skips updates while WaterWakePass reports no wakes, with
 * helpers that recognise it from a camera or rendering data.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using UnityEngine.Rendering.Universal;
    using IXNOREN.General.Rendering.RenderFeature;
    using IXNOREN.Utils;

    /// <inheritdoc/>
    public sealed class WaterWakeCaptureCamera : OrthographicFollowCamera
    {
        protected override bool ShouldUpdate() => base.ShouldUpdate() && WaterWakePass.WaterWakeCount > 0;

        /// <summary>
        /// A null camera gives false.
        /// </summary>
        public static bool IsWaterWakeCaptureCamera(Camera camera) => camera?.gameObject?.HasComponent<WaterWakeCaptureCamera>() == true;

        public static bool IsWaterWakeCaptureCamera(in RenderingData renderingData) => IsWaterWakeCaptureCamera(renderingData.cameraData.camera);
    }
}
