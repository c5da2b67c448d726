/*
 * Logic sub-controller for Game and Terraform modes. Each update it first turns the character
 * while it moves, then checks the target lock. In freeform style the look direction is the stored
 * raw input mapped onto the camera's flattened axes. In target-locked style the character copies
 * the camera's orientation. A lock is dropped when the locked entity can no longer be found or
 * moves beyond the break distance. Start, stop and fixed update do nothing.
 */
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.UI;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public class PlayerGameModeController : PlayerSubControllerBase
    {
        public PlayerGameModeController(PlayerController controller) : base(controller)
        {
        }

        public override void OnStart()
        {
        }

        public override void OnStop()
        {
        }

        public override void OnUpdate()
        {
            UpdateLookDirection();
            UpdateTargetLock();
        }

        private void UpdateLookDirection()
        {

            // A standing character keeps its current facing, so the camera can orbit without
            // turning it.
            if (!Controller.Context.IsMoving) return;

            // set look direction based upon input style
            switch (Controller.Context.MovementStyle)
            {
                case MovementInputStyle.Freeform:
                // Any style without its own case falls back to freeform.
                default:
                    UpdateLookFreeform();
                    break;

                case MovementInputStyle.TargetLocked:
                    UpdateLookTargetLocked();
                    break;
            }
        }

        private void UpdateLookFreeform()
        {
            // get lookatDirection
            Vector3 lookDirection;
            {
                // update look direction
                var forward = Systems.PlayerData.PlayerCameraController.transform.forward.xnz().normalized;
                var right = Systems.PlayerData.PlayerCameraController.transform.right.xnz().normalized;
                // Raw input is read as x = right and z = forward relative to the camera. For
                // example, (1,0,0) faces camera right, and (0.7,0,0.7) faces diagonally
                // forward-right.
                var direction = (right * Controller.LastRawInputDirection.x + forward * Controller.LastRawInputDirection.z).normalized;

                lookDirection = direction.normalized;
            }

            // update player look
            Controller.SetLookDirection(lookDirection, Vector3.up);
        }

        private void UpdateLookTargetLocked()
        {
            // align to camera
            var cameraTransform = Systems.PlayerData.PlayerCameraController.transform;
            // Uses the full camera forward and up, pitch included, while the camera itself follows
            // the locked target.
            Controller.SetLookDirection(cameraTransform.forward, cameraTransform.up);
        }

        private void UpdateTargetLock()
        {
            if (!Character.Context.HasTargetLock) return;

            var entity = Systems.Entities.GetEntity(Character.Context.LockedTarget);
            if (entity == null)
            {
                // The TargetLock action with no data clears the lock once its entity can no longer
                // be found.
                Character.TriggerEntityAction(EntityActionType.TargetLock);
                return;
            }

            // lose target lock if too far away
            var targetPosition = entity.transform.position;
            var playerPosition = Character.transform.position;
            var distance = Vector3.Distance(targetPosition, playerPosition);
            // The lock is acquired within 10 units but breaks only beyond 15. For example, a
            // target 16 units away is released, while one at 12 is kept.
            if (distance > PlayerTargetLock.TargetLockBreakDistance)
            {
                Character.TriggerEntityAction(EntityActionType.TargetLock);
                return;
            }
        }

        public override void OnFixedUpdate()
        {
        }
    }
}
