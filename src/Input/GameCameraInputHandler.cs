/*
 * Drives the orbit camera in normal play. Mouse look turns yaw and pitch at once, while the
 * gamepad stick value is stored and applied every OnUpdate so that holding the stick keeps
 * turning. OnUpdate then applies the current movement style. In freeform style the yaw drifts
 * toward the character's look direction while it moves. In target-locked style the camera eases
 * toward the combat target, and manual look is ignored. Scroll changes the zoom within the
 * controller's limits. The Build, Terraform and Vehicle camera handlers inherit all of this.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.UI;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public class GameCameraInputHandler : CameraInputHandlerBase
    {
        public override object FactoryId => InputMode.Game;
        /// <summary>
        /// Last stick value; it persists between callbacks until the stick is released, then resets
        /// to zero.
        /// </summary>
        protected Vector2 CurrentGamepadLook;

        public GameCameraInputHandler(CameraController controller) : base(controller)
        {
        }

        protected GameCameraInputHandler(){}

        public override void OnUpdate()
        {
            // update gamepad look
            UpdateYawPitch(CurrentGamepadLook, false);

            switch (Controller.TargetCharacter.Context.MovementStyle)
            {
                case MovementInputStyle.Freeform:
                    MaintainFreeformYaw();
                    break;

                case MovementInputStyle.TargetLocked:
                    FollowTargetLock();
                    break;
            }
        }

        public override void OnInputScroll(InputAction.CallbackContext context)
        {
            // Negated, so scrolling up (positive) lowers Zoom. For example, a reading of 120 with
            // sensitivity 0.01 adds -1.2 before the clamp.
            var value = context.ReadValue<float>() * Controller.ZoomSensitivity * -1f;
            Controller.Zoom = Mathf.Clamp(Controller.Zoom + value, Controller.MinZoom, Controller.MaxZoom);
        }

        public override void OnInputLook(InputAction.CallbackContext context)
        {
            var delta = context.ReadValue<Vector2>();
            UpdateYawPitch(delta, true);
        }

        public override void OnInputLookGamepad(InputAction.CallbackContext context)
        {
            // Clearing on cancel stops the camera from turning when the stick is released.
            CurrentGamepadLook = context.canceled ? Vector2.zero : context.ReadValue<Vector2>();
        }

        public override void UpdateYawPitch(Vector2 delta, bool fromMouse)
        {
            // While locked, FollowTargetLock owns yaw and pitch, so manual look is dropped and any
            // held stick value is cleared.
            if (Controller.TargetCharacter.Context.MovementStyle == MovementInputStyle.TargetLocked)
            {
                CurrentGamepadLook = Vector3.zero;
                return;
            }

            if (((Vector3)delta).IsZero(.0001f)) return;

            // apply sensitivity
            var horizontalSensitivity = fromMouse ? Controller.HorizontalSensitivity : Controller.GamepadHorizontalSensitivity;
            var verticalSensitivity = fromMouse ? Controller.VerticalSensitivity : Controller.GamepadVerticalSensitivity;
            // -1 only when the invert flag for the device that produced the input is set.
            var yInvert = fromMouse && Controller.InvertY ||
                          !fromMouse && Controller.InvertYGamepad ? -1 : 1;

            // Held gamepad input is a rate, tuned per frame at 60 frames a second, so it is scaled
            // by frame time.
            var timeScale = fromMouse ? 1f : Time.deltaTime * 60f;
            // Example: at 30 fps deltaTime is about 0.033, so timeScale is about 2 and each frame
            // turns twice as far, keeping the per-second rate the same as at 60 fps.
            var inputYaw = delta.x * horizontalSensitivity * timeScale;
            var inputPitch = delta.y * verticalSensitivity * yInvert * timeScale;

            Controller.Yaw += inputYaw;
            // Yaw is left unbounded; only pitch is clamped.
            Controller.Pitch += inputPitch;

            Controller.Pitch = Mathf.Clamp(Controller.Pitch, Controller.MinPitch, Controller.MaxPitch);
        }

        private void MaintainFreeformYaw()
        {
            var playerController = Controller.TargetCharacter;
            // The drift only applies while moving, so a standing character keeps the camera where
            // the player left it.
            if (!playerController.Context.IsMoving) return;

            // steer the camera's yaw in the direction the character is looking
            var characterForward = Controller.transform.forward.xnz().normalized;
            // These are the camera's own flattened axes, compared against the character's
            // horizontal look direction.
            var characterRight = Controller.transform.right.xnz().normalized;
            var characterLookXZ = playerController.Context.LookDirectionXZ;

            // calculate dot between forward and look
            var forwardDot = Vector3.Dot(characterForward, characterLookXZ); // dot < 0 is behind, > 0 is infront
            var rightDot = Vector3.Dot(characterRight, characterLookXZ); // dot < 0 is left, > 0 is right

            // calculate adjustment
            var inverseForwardDot = 1 - Mathf.Clamp01(Mathf.Abs(forwardDot) / (1 - Controller.YawFollowDotCap));
            var yawAdjustment = Mathf.Lerp(0, Controller.MaxYawFollowAdjustment, inverseForwardDot);
            // The adjustment is a rate in degrees per second, so it is scaled by frame time.
            // Mathf.Sign returns 1 at exactly 0, so a dead-sideways tie turns right.
            Controller.Yaw += Time.deltaTime * yawAdjustment * Mathf.Sign(rightDot);
        }

        private void FollowTargetLock()
        {
            var uiManager = GuiManager.Instance;

            var target = uiManager.PlayerCombatTarget;
            // Without a combat target, the camera keeps its last yaw and pitch.
            if (target == null) return;

            // get desired 
            var lookAt = (target.position - Controller.transform.position).normalized;
            var desiredRotation = Quaternion.LookRotation(lookAt);

            // get the rotation towards player focus
            var intermediateRotation = Quaternion.Lerp(Controller.transform.rotation, desiredRotation, Mathf.Clamp01(Time.deltaTime / Controller.FollowSpeed));
            // Euler pitch comes back in 0..360, so looking upward can read near 360; it is wrapped
            // to -180..180 before the clamp.
            var euler = intermediateRotation.eulerAngles;
            Controller.Yaw = euler.y;
            Controller.Pitch = euler.x.WrapAngle();

            // lock pitch within bounds
            Controller.Pitch = Mathf.Clamp(Controller.Pitch, Controller.MinPitch, Controller.MaxPitch);
        }
    }
}
