/*
 * Keeps a camera orbiting a target GameObject at the Yaw, Pitch and Zoom that the current input
 * handler sets, and publishes the target position, camera forward and frustum corner matrices as
 * global shader values. Update re-checks whether the target has a non-kinematic Rigidbody above
 * it. That flag picks whether the follow step runs in FixedUpdate or in LateUpdate, so the camera
 * moves in the same loop as its target. Each follow step updates yaw and pitch, eases the
 * transform toward a position pulled in by a sphere cast and lifted above water, and recomputes
 * the frustum corners. It then caches the hits of a forward raycast, which GetViewIntersections
 * returns filtered. Input actions and mode switches reach the handler through events that Start
 * subscribes and OnDestroy removes.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.InputSystem;
using IXNOREN.Entities;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Input {
    /// <summary>
    /// Stores the collider apart from the hit, so GetViewIntersections can drop entries whose
    /// collider has been destroyed since the cast.
    /// </summary>
    public class CameraRayIntersection {
        public Collider Collider;
        public RaycastHit HitInfo;
    }

    public class CameraController : IXNORENBehaviour {
        public Vector2 LookOffset = new Vector2(0f, 2f);
        public GameObject Target;

        /// <summary>
        /// Rate k in followDelta = 1 - exp(-k * dt). With 32 and dt = 1/60, about 0.41 of the
        /// remaining gap is closed each frame, whatever the frame rate.
        /// </summary>
        public float FollowDelayModfier = 32f;
        /// <summary>
        /// Radius of the collision sphere cast, and the clearance kept from hits and from the water
        /// surface.
        /// </summary>
        public float BoundsRadius = 0.25f;
        [ReadOnly] public bool InvertY = false;

        public float MinPitch = -90;
        public float MaxPitch = 90;
        public float MinZoom = 2f;
        public float MaxZoom = 15f;
        public float MaxYawFollowAdjustment = 45f;
        public float YawFollowDotCap = 0.3f;
        public float FollowSpeed = 0.1f;

        public float HorizontalSensitivity = 0.065f;
        public float VerticalSensitivity = 0.065f;
        public float GamepadHorizontalSensitivity = 1f;
        public float GamepadVerticalSensitivity = 1f;
        public float ZoomSensitivity = 0.004f;
        public bool InvertYGamepad = true;

        /// <summary>
        /// Orbit state read by UpdateTransform; OverrideRotation and OnPlayerTargetLock also write
        /// Yaw.
        /// </summary>
        [ReadOnly] public float Yaw;
        [ReadOnly] public float Pitch;
        [ReadOnly] public float Zoom;

        public CharacterEntity TargetCharacter { get; private set; }

        private Camera ThisCamera;

        public override bool ShouldThrottle => true;

        public override float ThrottleWait => 0.5f;

        private bool IsTargetPhysicsBased;
        /// <summary>
        /// Rebuilt on every follow step with all hits along the camera's forward ray.
        /// </summary>
        private List<CameraRayIntersection> ViewRayIntersections = new List<CameraRayIntersection>();

        private CameraInputHandlerBase InputHandler { get; set; }

        /// <summary>
        /// A blank four-element array until the first follow step replaces it.
        /// </summary>
        public Vector3[] NearPlaneCorners { get; private set; } = new Vector3[4];

        public Matrix4x4 NearPlaneCornersMatrix { get; private set; }

        public Vector3[] FarPlaneCorners { get; private set; } = new Vector3[4];

        public Matrix4x4 FarPlaneCornersMatrix { get; private set; }

        private void Start() {
            // validate we are the main camera
            if(Systems.PlayerData.PlayerCameraGo != null && Systems.PlayerData.PlayerCameraGo != gameObject) {
                Logger.Warning("Multiple player cameras instantiated. There can only be one.");
                Destroy(gameObject);
                return;
            }

            // register input
            Systems.UnityPlayerInput.onActionTriggered += OnInput;
            Systems.Input.InputModeSwitchEvent += OnInputModeSwitch;

            Systems.Entities.Events.PlayerTargetLockEvent += OnPlayerTargetLock;

            // init camera reference
            ThisCamera = GetComponent<Camera>();

            // Null when the target has no CharacterEntity component.
            TargetCharacter = Target.GetComponent<CharacterEntity>();

            // Starts in Game mode; OnInputModeSwitch replaces the handler later.
            InputHandler = CameraInputHandlerBase.Create(this, InputMode.Game);
            // Starts halfway between the limits, e.g. Lerp(2, 15, 0.5) = 8.5.
            Zoom = Mathf.Lerp(MinZoom, MaxZoom, 0.5f);
        }

        private void OnDestroy() {
            Systems.UnityPlayerInput.onActionTriggered -= OnInput;
            Systems.Input.InputModeSwitchEvent -= OnInputModeSwitch;

            Systems.Entities.Events.PlayerTargetLockEvent -= OnPlayerTargetLock;
        }

        /// <summary>
        /// Does only the cheap physics check, and skips it while the base class reports the object
        /// as throttled.
        /// </summary>
        private void Update() {
            if(IsThrottled()) {
                return;
            }

            if(Target == null) {
                return;
            }

            UpdateIsTargetPhysicsBased();
        }

        /// <summary>
        /// LateUpdate and FixedUpdate test the flag in opposite ways, so exactly one of them runs
        /// the follow step.
        /// </summary>
        private void LateUpdate() {
            if(IsTargetPhysicsBased) {
                return;
            }

            if(Target == null) {
                return;
            }

            UpdateCameraFollow();
            UpdateViewIntersections();
        }

        private void FixedUpdate() {
            if(!IsTargetPhysicsBased) {
                return;
            }

            if(Target == null) {
                return;
            }

            UpdateCameraFollow();
            UpdateViewIntersections();
        }

        /// <summary>
        /// Yaw and pitch must be updated before the transform that uses them, and the frustum
        /// corners read the transform that results.
        /// </summary>
        private void UpdateCameraFollow() {
            UpdateYawPitch();
            UpdateTransform();
            UpdateFrustumCorners();

            Shader.SetGlobalVector(ShaderIds.CameraTargetPos, Target.transform.position);
            Shader.SetGlobalVector(ShaderIds.CameraForwardVec, ThisCamera.transform.forward);
        }

        private void UpdateYawPitch() {
            InputHandler?.OnUpdate();
        }

        /// <summary>
        /// The ideal position steps back from the look-at point along the previous frame's forward,
        /// since rotation is updated afterwards. Example: target at the origin, LookOffset (0, 2),
        /// forward +Z, Zoom 8.5 gives look-at (0, 2, 0) and ideal (0, 2, -8.5).
        /// </summary>
        private void UpdateTransform() {
            var lookAtPos = Target.transform.position
                            + Target.transform.up * LookOffset.y
                            + Target.transform.right * LookOffset.x;
            var idealPos = lookAtPos
                           + transform.forward * -Zoom;

            Vector3 adjustedPos = AdjustPositionBasedOnBounds(lookAtPos, idealPos);

            var followDelta = 1f - Mathf.Exp(-FollowDelayModfier * Time.deltaTime);
            var finalPosition = Vector3.Lerp(
                transform.position, 
                adjustedPos, 
                followDelta
            );
            transform.position = finalPosition;

            // The target rotation is built by resetting to identity and rotating by (Pitch, Yaw,
            // 0). The rotation is then blended from the saved one with the same followDelta as the
            // position.
            var currentRotation = transform.rotation;
            // reset rotation before applying yaw/pitch
            transform.rotation = new Quaternion();
            transform.Rotate(new Vector3(Pitch, Yaw, 0));
            transform.rotation = Quaternion.Lerp(
                currentRotation,
                transform.rotation,
                followDelta
            );
        }

        /// <summary>
        /// Sweeps a sphere from the look-at point toward the ideal position, skipping layers 8 and
        /// 6. The sweep keeps triggers at first, then removes all of them except water. The camera
        /// stops at the first hit.
        /// </summary>
        private Vector3 AdjustPositionBasedOnBounds(Vector3 lookAtPos, Vector3 idealPos) {
            var offsetVec = idealPos - lookAtPos;
            var offsetDir = offsetVec.normalized;

            var adjustedPos = idealPos;
            var hits = PhysicsUtils.SphereCastAllOrdered(
                lookAtPos,
                offsetDir,
                BoundsRadius,
                offsetVec.magnitude,
                LayerMasks.Except(8, 6),
                trimTriggers: false
            );
            PhysicsUtils.TrimTriggersExcept(hits, LayerMasks.Only(LayerMasks.Water));

            if(hits.Count > 0) {
                // A hit point at the origin is treated as a start overlap. Since offsetVec is not
                // normalized, the camera then sits at that fraction of the full offset, e.g. 8.5 *
                // 0.25 = 2.125 units out.
                if(MathUtils.VectorEquals(hits[0].point, Vector3.zero, 0.0001f)) {
                    adjustedPos = lookAtPos + offsetVec * BoundsRadius;
                } else {
                    // Backs off by the radius along the sweep direction so the sphere does not
                    // touch the surface.
                    adjustedPos = hits[0].point - offsetDir * BoundsRadius;
                }
            }

            // Tests the bottom of the sphere. If it is in water, the camera is lifted to
            // oceanHeight + 2 * BoundsRadius, which is 0.5 above the surface with the default
            // radius.
            var floorPos = new Vector3(
                adjustedPos.x,
                adjustedPos.y - BoundsRadius,
                adjustedPos.z
            );
            if(Scene.WaterManager.IsPositionInWater(floorPos, out _, out var oceanHeight, out _)) {
                adjustedPos.y = oceanHeight + BoundsRadius * 2f;
            }

            return adjustedPos;
        }

        /// <summary>
        /// Packs the four corners as the columns of a matrix, each widened to a Vector4 with w = 0,
        /// so shaders get them in one global value.
        /// </summary>
        private void UpdateFrustumCorners() {
            // near plane corners
            NearPlaneCorners = ThisCamera.GetNearClipPlaneCorners();
            NearPlaneCornersMatrix = new Matrix4x4(
                NearPlaneCorners[0],
                NearPlaneCorners[1],
                NearPlaneCorners[2],
                NearPlaneCorners[3]
            );
            Shader.SetGlobalMatrix(ShaderIds.CameraNearPlaneCorners, NearPlaneCornersMatrix);

            // far plane corners
            FarPlaneCorners = ThisCamera.GetFarClipPlaneCorners();
            FarPlaneCornersMatrix = new Matrix4x4(
                FarPlaneCorners[0],
                FarPlaneCorners[1],
                FarPlaneCorners[2],
                FarPlaneCorners[3]
            );
            Shader.SetGlobalMatrix(ShaderIds.CameraFarPlaneCorners, FarPlaneCornersMatrix);
        }

        /// <summary>
        /// Casts along the full far-clip distance, excluding layer 8, water and layer 2.
        /// </summary>
        private void UpdateViewIntersections() {
            ViewRayIntersections.Clear();

            var fwdRay = new Ray(transform.position, transform.forward);
            var hits = PhysicsUtils.RaycastAllOrdered(
                fwdRay, 
                ThisCamera.farClipPlane, 
                LayerMasks.Except(8, LayerMasks.Water, 2),
                true
            );

            foreach(var hit in hits) { 
                ViewRayIntersections.Add(
                    new CameraRayIntersection() {
                        Collider = hit.collider,
                        HitInfo = hit,
                    }
                );
            }
        }

        /// <summary>
        /// Force the camera rotation to align with the supplied rotation.
        /// </summary>
        /// <param name="rotation"></param>
        public void OverrideRotation(Quaternion rotation) {
            // Set rotation
            Yaw = rotation.eulerAngles.y;
        }

        /// <summary>
        /// GetComponentInParent also checks the target itself. A missing or kinematic body sends
        /// the follow step to LateUpdate.
        /// </summary>
        private void UpdateIsTargetPhysicsBased() {
            Rigidbody targetRb = Target.GetComponentInParent<Rigidbody>();
            if(targetRb == null || targetRb.isKinematic) {
                // The target is not physics-based (no rigidbody, or it is kinematic). 
                IsTargetPhysicsBased = false;
            } else {
                IsTargetPhysicsBased = true;
            }
        }

        /// <summary>
        /// Routes by action name. Other actions, or a moment with no handler, are ignored.
        /// </summary>
        public void OnInput(InputAction.CallbackContext context) {
            switch(context.action.name) {
                case "Scroll":
                    InputHandler?.OnInputScroll(context);
                    break;
                case "Look":
                    InputHandler?.OnInputLook(context);
                    break;
                case "LookGamepad":
                    InputHandler?.OnInputLookGamepad(context);
                    break;
            }
        }

        /// <summary>
        /// Yaw, Pitch and Zoom live on this controller, so they carry over to the new handler.
        /// </summary>
        private void OnInputModeSwitch(InputMode from, InputMode to) {
            InputHandler = CameraInputHandlerBase.Create(this, to);
        }

        /// <summary>
        /// Turns only the yaw to the player's look direction; pitch is kept, and the actual
        /// rotation eases over via followDelta.
        /// </summary>
        private void OnPlayerTargetLock(System.Guid targetEntityId) {
            Yaw = Quaternion.LookRotation(Systems.PlayerData.Player.Context.LookDirection, Vector3.up).eulerAngles.y;
        }

        /// <summary>
        /// Returns a zero vector when the camera looks straight up or down.
        /// </summary>
        public Vector3 ForwardXZ() {
            return new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;
        }

        /// <summary>
        /// Returns a copy so the caller cannot change the cache. The loop walks backwards so
        /// RemoveAt does not skip entries, and Unity's null check catches destroyed colliders.
        /// </summary>
        public List<CameraRayIntersection> GetViewIntersections(bool includeTriggers) {
            var copyList = new List<CameraRayIntersection>(ViewRayIntersections.Count);
            copyList.AddRange(ViewRayIntersections);
            for(int i = copyList.Count - 1; i >= 0; i--) {
                var intersectionData = copyList[i];
                if(intersectionData.Collider == null
                   || intersectionData.Collider.gameObject == null) {
                    // object no longer exists
                    copyList.RemoveAt(i);
                    continue;
                }

                if(intersectionData.Collider.isTrigger && !includeTriggers) {
                    // ignore trigger colliders
                    copyList.RemoveAt(i);
                }
            }

            return copyList;
        }
    }
}
