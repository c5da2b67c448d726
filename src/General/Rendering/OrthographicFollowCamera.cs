/*
 * Each LateUpdate, when not throttled and a primary camera exists, moves this camera to sit above
 * the primary one. When the primary camera has moved beyond MinimumStepSize, as VectorEquals
 * judges it, the view's world-space XZ rectangle is published as a global shader vector.
 * Subclasses narrow ShouldUpdate to skip work.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using UnityEngine.Rendering.Universal;
    using IXNOREN.Utils;

    /// <summary>
    /// Camera that follows the primary camera from above.
    /// When following absolutely, the world Y coordinate is fixed to the follow distance.
    /// </summary>
    public abstract class OrthographicFollowCamera : IXNORENBehaviour
    {
        public Camera CaptureCamera;

        public bool IsFollowAbsolute;

        public float NearClip = 1;
        public float FarClip = 10_000;
        public float FollowDistance = 9_000;
        public float MinimumStepSize = 1;

        public bool OutputGlobalShaderBoundsProperty = true;

        public string GlobalShaderPropertyName;

        protected Vector3 LastPosition;

        protected int BoundsShaderId;

        protected virtual void Start()
        {
            this.CaptureCamera = this.CaptureCamera ?? this.GetComponent<Camera>();
            // The camera stays disabled until LateUpdate finds a primary camera.
            this.CaptureCamera.enabled = false;

            this.CaptureCamera.nearClipPlane = this.NearClip;
            this.CaptureCamera.farClipPlane = this.FarClip;
            if (!string.IsNullOrEmpty(this.GlobalShaderPropertyName)) this.BoundsShaderId = Shader.PropertyToID(this.GlobalShaderPropertyName);
        }

        protected virtual bool ShouldUpdate() => !this.IsThrottled();

        protected virtual void LateUpdate()
        {
            if (!this.ShouldUpdate()) return;

            var mainCamera = CameraUtils.GetPrimaryCamera();
            if (mainCamera == null)
            {
                this.CaptureCamera.enabled = false;
                return;
            }
            if (!this.CaptureCamera.enabled) this.CaptureCamera.enabled = true;

            if (this.UpdatePosition(mainCamera) && this.OutputGlobalShaderBoundsProperty)
            {
                var size = this.CaptureCamera.orthographicSize;
                // Packs (min x, min z, width, 0), where width is twice the orthographic size:
                // LastPosition x 100 and z 50 with size 25 gives (75, 25, 50, 0).
                var worldSpaceBoundries = new Vector4(this.LastPosition.x - size, this.LastPosition.z - size, size * 2, 0);
                Shader.SetGlobalVector(this.BoundsShaderId, worldSpaceBoundries);
            }
        }

        private bool UpdatePosition(Camera followCamera)
        {
            // Relative mode places the camera FollowDistance above the primary camera instead of
            // at a fixed height.
            if (this.IsFollowAbsolute) this.transform.position = followCamera.transform.position.SetY(this.FollowDistance);
            else this.transform.position = followCamera.transform.position.AddY(this.FollowDistance);

            // The camera moves every frame, but a change is reported only when the primary
            // camera's position differs from LastPosition by more than MinimumStepSize.
            if (this.LastPosition.VectorEquals(followCamera.transform.position, this.MinimumStepSize)) return false;

            // LastPosition tracks the followed camera, not this one, so the published bounds are
            // centered on the primary camera's XZ position.
            this.LastPosition = followCamera.transform.position;

            return true;
        }
    }
}
