/*
 * Player input for Build mode. It reuses the game-mode handling for movement, jumping and the
 * other actions, and overrides only the build-related ones. Attack places the current preview if
 * its position is valid, scroll turns the preview in fixed steps, and destroy removes the targeted
 * buildable. Releasing the CopyBuildable action copies the targeted buildable. Target lock is
 * disabled while building.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public class BuildPlayerInputHandler : GamePlayerInputHandler
    {
        public override object FactoryId => InputMode.Build;

        /// <summary>
        /// Yaw added or removed per scroll event; 22.5 degrees gives 16 steps per full turn.
        /// </summary>
        private float PreviewRotationStep = 22.5f;

        /// <summary>
        /// Running yaw total of the preview in degrees; it is never wrapped, since AngleAxis gives
        /// the same rotation for 382.5 and 22.5.
        /// </summary>
        private float PreviewYawRotation;

        public BuildPlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected BuildPlayerInputHandler() { }

        protected override void OnInputAttack(InputAction.CallbackContext context)
        {
            // check if the preview is valid
            var preview = Controller.BuildModeController.Preview;

            if (!context.performed) return;

            // An invalid spot spawns nothing; the failure event still carries the preview's id and
            // position so listeners can react.
            if (!preview.ValidPosition)
            {
                Systems.Build.Events.TriggerOnBuildableBuildFailed(preview.Id, preview.Position);
                return;
            }

            // Spawn the buildable
            Systems.Build.TryCreateBuildable(preview.Id, preview.Position, preview.Rotation);
        }

        protected override void OnInputScroll(InputAction.CallbackContext context)
        {
            var inputScroll = context.ReadValue<float>();
            // Zero readings, such as the reset a wheel sends after a tick, must not rotate the
            // preview.
            if(inputScroll.IsZero()) return;

            // Only the direction matters: each event turns exactly one step, however large the
            // scroll value is.
            var sign = inputScroll > 0;

            // rotate preview by predefined amount
            PreviewYawRotation += sign ? PreviewRotationStep : -PreviewRotationStep;

            // create new rotation
            var euler = Quaternion.AngleAxis(PreviewYawRotation, Vector3.up);

            // update preview rotation
            Controller.BuildModeController.Preview.Rotation = euler;
        }

        protected override void OnInputDestroyBuildable(InputAction.CallbackContext context)
        {
            if (!context.performed) return;

            Systems.Build.DestroyTarget();
        }

        protected override void OnInputTargetLock(InputAction.CallbackContext context)
        {
            // do nothing
        }
        protected override void OnInputOther(InputAction.CallbackContext context)
        {
            base.OnInputOther(context);

            // only register "canceled"
            if (!context.canceled) return;

            // The action is matched by its name string, so renaming it in the input asset silently
            // stops copying.
            if (context.action.name == "CopyBuildable")
            {
                Controller.BuildModeController.OnCopyTargetBuildable();
            }
        }
    }
}
