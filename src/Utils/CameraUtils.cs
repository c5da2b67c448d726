/*
 * Camera helpers built around a per-frame cache of the primary camera's six frustum planes. Every
 * plane or visibility query calls RefreshMainCameraPlanes first, which recomputes the planes at
 * most once per frame unless forced. GetPrimaryCamera prefers the player's camera and falls back
 * to Camera.main. FocusCameraOn places a camera at a distance derived from the field of view and
 * the target's render bounds, then can back it away until every corner of the bounds passes the
 * frustum test. The clip-plane helpers return a camera's near or far corners as an array or as
 * matrix columns.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class CameraUtils
    {
        /// <summary>
        /// The values follow the order in which GeometryUtility.CalculateFrustumPlanes returns its
        /// planes, so each value indexes SharedFrustumPlanes directly; reordering them breaks every
        /// plane lookup.
        /// </summary>
        public enum FrustumPlaneIndex : int
        {
            Left,
            Right, 
            Down,
            Up, 
            Near, 
            Far
        }

        /// <summary>
        /// Shared by all callers and replaced by a new array on each refresh.
        /// LastFrustumUpdateFrame holds the Time.frameCount of that refresh, and its starting value
        /// of -1 makes the first call compute the planes.
        /// </summary>
        private static Plane[] SharedFrustumPlanes;
        private static int LastFrustumUpdateFrame = -1;

        public static Camera GetPrimaryCamera()
        {
            return GameManager.Instance?.PlayerData?.PlayerCamera ?? Camera.main;
        }
        
        /// <summary>
        /// Return the frustum planes for the current frame
        /// </summary>
        public static Plane[] GetMainCameraPlanes()
        {
            RefreshMainCameraPlanes();
            return SharedFrustumPlanes;
        }

        /// <summary>
        /// Check if a world-space position is within the frustum of the main camera
        /// </summary>
        public static bool IsPointWithinFrustum(Vector3 point)
        {
            // A point lying exactly on a plane counts as inside, and the chain stops at the first
            // plane that rejects the point.
            return IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Left) &&
                   IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Right) &&
                   IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Down) &&
                   IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Up) &&
                   IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Near) &&
                   IsPointWithinFrustumPlane(point, FrustumPlaneIndex.Far);
        }

        public static bool IsPointWithinFrustumPlane(Vector3 point, FrustumPlaneIndex planeIndex)
        {
            RefreshMainCameraPlanes();
            var plane = SharedFrustumPlanes[(int)planeIndex];
            // Unity's frustum plane normals face into the frustum, so a negative signed distance
            // means the point is outside this plane.
            if (plane.GetDistanceToPoint(point) < 0) { return false; }
            return true;
        }

        /// <summary>
        /// True only when all eight corners are inside, so bounds that are only partly visible
        /// return false.
        /// </summary>
        public static bool IsBoundsWithinFrustum(Bounds bounds)
        {
            var min0 = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
            var min1 = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
            var min2 = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
            var min3 = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);

            var max0 = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
            var max1 = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);
            var max2 = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z);
            var max3 = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);

            return IsPointWithinFrustum(min0) &&
                   IsPointWithinFrustum(min1) &&
                   IsPointWithinFrustum(min2) &&
                   IsPointWithinFrustum(min3) &&
                   IsPointWithinFrustum(max0) &&
                   IsPointWithinFrustum(max1) &&
                   IsPointWithinFrustum(max2) &&
                   IsPointWithinFrustum(max3);
        }

        public static bool IsBoundsWithinFrustumPlane(Bounds bounds, FrustumPlaneIndex planeIndex)
        {
            RefreshMainCameraPlanes();
            var plane = SharedFrustumPlanes[(int)planeIndex];
            // Tests only the point of the bounds closest to the primary camera; if the camera is
            // inside the bounds, that point is the camera position itself.
            var pt = bounds.ClosestPoint(GetPrimaryCamera().transform.position);
            if (plane.GetDistanceToPoint(pt) < 0) { return false; }
            return true;
        }

        public static Vector3 GetNearestPointOnFrustumPlane(Vector3 point, FrustumPlaneIndex planeIndex, float offset = 1.0f)
        {
            RefreshMainCameraPlanes();
            // Projects the point onto the plane, then moves it offset units along the inward
            // normal, so a positive offset lands just inside the frustum on that side.
            return SharedFrustumPlanes[(int)planeIndex].ClosestPointOnPlane(point) + (SharedFrustumPlanes[(int)planeIndex].normal * offset);
        }

        private static void RefreshMainCameraPlanes(bool force = false)
        {
            // force recomputes the planes within the same frame, for when the camera has moved
            // since they were cached.
            if ((LastFrustumUpdateFrame != Time.frameCount) || force)
            {
                LastFrustumUpdateFrame = Time.frameCount;
                SharedFrustumPlanes = GeometryUtility.CalculateFrustumPlanes(GetPrimaryCamera());
            }
        }


        /// <summary>
        /// Position the specified camera such that it will capture the entire specified game object with the specified margin
        /// </summary>
        /// <param name="camera">The camera to position</param>
        /// <param name="target">The target game object</param>
        /// <param name="cameraPadding">An additional distance away from the object to position the camera</param>
        public static void FocusCameraOn(Camera camera, GameObject target, float cameraPadding = 1f, float distanceModifier = 1f, bool adjustToCaptureBounds = true)
        {
            // The default direction (1, 0.5, 1) is normalized later, placing the camera off the
            // centre toward +X and +Z and raised along Y.
            FocusCameraOn(camera, target, new Vector3(1f, 0.5f, 1f), cameraPadding, distanceModifier, adjustToCaptureBounds);
        }

        /// <summary>
        /// Position the specified camera such that it will capture the entire specified game object with the specified margin
        /// </summary>
        /// <param name="camera">The camera to position</param>
        /// <param name="target">The target game object</param>
        /// <param name="offsetDirection">The direction from the center of the object in which to position the camera</param>
        /// <param name="cameraPadding">An additional distance away from the object to position the camera</param>
        public static void FocusCameraOn(Camera camera, GameObject target, Vector3 offsetDirection, float cameraPadding, float distanceModifier, bool adjustToCaptureBounds = true)
        {
            if (camera == null || target == null) { return; }
            // The bounds of a skinned mesh renderer in the children are preferred when one exists;
            // otherwise GetEntireRenderBounds supplies them, and no value means there is nothing
            // to frame.
            var bounds = target.GetComponentInChildren<SkinnedMeshRenderer>() is { } meshAnimRenderer ? meshAnimRenderer.bounds : target.GetEntireRenderBounds();
            if (!bounds.HasValue) { return; }

            // Get bounds max dimension
            var boundsDim = bounds.Value.max - bounds.Value.min;
            var maxDimension = Mathf.Max(boundsDim.x, boundsDim.y, boundsDim.z);

            // Calculate camera distance based off FOV
            var fov = camera.fieldOfView;
            // This is the height of the view at one unit from the camera: at fov 60, 2·tan(30°) ≈
            // 1.155.
            var viewportHeight = 2f * Mathf.Tan(0.5f * fov * Mathf.Deg2Rad);
            // The distance at which maxDimension fills the view height, scaled by padding, plus
            // half the size so the camera clears the near side of the object. With maxDimension 2,
            // padding 1, modifier 1 and fov 60, this gives 2 / 1.155 + 1 ≈ 2.73.
            var distance = cameraPadding * maxDimension / viewportHeight + 0.5f * maxDimension * distanceModifier;
            
            camera.transform.position = bounds.Value.center + distance * offsetDirection.normalized;
            camera.transform.LookAt(bounds.Value.center);

            if (adjustToCaptureBounds)
            {
                AdjustUntilInFrustum(camera, bounds.Value);
            }
        }

        /// <summary>
        /// Moves the camera straight away from the bounds centre by 20% per step, for at most ten
        /// steps (about 6.2 times the starting distance), and stops once every corner passes
        /// IsBoundsWithinFrustum.
        /// </summary>
        private static void AdjustUntilInFrustum(Camera camera, Bounds bounds)
        {
            var diff = camera.transform.position - bounds.center;
            var direction = diff.normalized;
            var distance = Vector3.Magnitude(diff);

            for (var i = 0; i < 10; ++i)
            {
                if (IsBoundsWithinFrustum(bounds)) { break; }
                distance *= 1.2f;
                camera.transform.position = bounds.center + (direction * distance);
                // Forces a recompute because the planes cached this frame were taken before this
                // move and would not reflect the new position.
                RefreshMainCameraPlanes(true);
            }
        }

        /// <summary>
        /// Viewport (0, 0) is the bottom-left corner and (1, 1) the top-right; z is the distance
        /// from the camera, so the corners lie on the near plane in world space.
        /// </summary>
        public static Vector3[] GetNearClipPlaneCorners(this Camera camera)
        {
            var corners = new Vector3[4];
            corners[0] = camera.ViewportToWorldPoint(new Vector3(0, 1, camera.nearClipPlane)); // Top left
            corners[1] = camera.ViewportToWorldPoint(new Vector3(1, 1, camera.nearClipPlane)); // Top right
            corners[2] = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.nearClipPlane)); // Bottom left
            corners[3] = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.nearClipPlane)); // Bottom right
            return corners;
        }

        public static Vector3[] GetFarClipPlaneCorners(this Camera camera)
        {
            var corners = new Vector3[4];
            corners[0] = camera.ViewportToWorldPoint(new Vector3(0, 1, camera.farClipPlane)); // Top left
            corners[1] = camera.ViewportToWorldPoint(new Vector3(1, 1, camera.farClipPlane)); // Top right
            corners[2] = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.farClipPlane)); // Bottom left
            corners[3] = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.farClipPlane)); // Bottom right
            return corners;
        }

        public static Matrix4x4 GetNearClipPlaneCornersMatrix(this Camera camera)
        {
            var corners = GetNearClipPlaneCorners(camera);
            // Matrix4x4 takes columns, so the corners become columns 0 to 3 in the order top-left,
            // top-right, bottom-left, bottom-right, with w set to 0 by the conversion from Vector3
            // to Vector4.
            return new Matrix4x4(corners[0], corners[1], corners[2], corners[3]);
        }

        public static Matrix4x4 GetFarClipPlaneCornersMatrix(this Camera camera)
        {
            var corners = GetFarClipPlaneCorners(camera);
            return new Matrix4x4(corners[0], corners[1], corners[2], corners[3]);
        }
    }
}
