/*
 * Player input for normal play. It turns Input System callbacks into calls on the PlayerController
 * and entity actions on the character: movement direction and running, sprint, jump, interact,
 * attack, block, weapon toggle and target lock. Movement depends on the current movement style. In
 * freeform style the character always moves forward and the game-mode sub-controller turns it to
 * match the stored raw input. In target-locked style the raw input itself becomes the move
 * direction. Build and Vehicle player handlers build on this class.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Entities;
using IXNOREN.Interactables;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public class GamePlayerInputHandler : PlayerInputHandlerBase
    {
        public override object FactoryId => InputMode.Game;

        public GamePlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected GamePlayerInputHandler() { }

        protected override void OnInputMove(InputAction.CallbackContext context)
        {
            // A canceled callback can carry a stale value, so release is forced to zero.
            var rawInput = context.canceled ? Vector3.zero : context.ReadValue<Vector2>().xny();

            // On release, running, the move direction and the stored raw input are all cleared, so
            // no later look update reuses an old direction.
            if (rawInput.magnitude.IsZero())
            {
                Controller.SetIsRunning(false);
                Controller.SetInputDirection(Vector3.zero);
                Controller.LastRawInputDirection = Vector3.zero;
                return;
            }

            // Analog threshold: a stick pushed less than halfway (0.5 or less) walks, and further
            // runs.
            Controller.SetIsRunning(rawInput.magnitude > 0.5);

            // Stored for the freeform look update and for re-aligning movement when target lock
            // toggles.
            Controller.LastRawInputDirection = rawInput;

            // handle movement based upon input style
            switch (Controller.Context.MovementStyle)
            {
                case MovementInputStyle.Freeform:
                // Any style without its own case falls back to freeform.
                default:
                    HandleInputMoveFreeform();
                    break;

                case MovementInputStyle.TargetLocked:
                    HandleInputMoveTargetLocked(rawInput);
                    break;
            }

        }

        private void HandleInputMoveFreeform()
        {
            // Movement is always along the character's own forward; steering comes from the look
            // direction set elsewhere from LastRawInputDirection.
            var inputDirection = Vector3.forward;
            Controller.SetInputDirection(inputDirection);
        }

        private void HandleInputMoveTargetLocked(Vector3 inputDirection)
        {
            Controller.SetInputDirection(inputDirection);
        }

        protected override void OnInputSprint(InputAction.CallbackContext context)
        {
            // True on started and performed, false only on release.
            Controller.SetIsSprinting(!context.canceled);
        }

        protected override void OnInputJump(InputAction.CallbackContext context)
        {
            if (!context.performed) return;
            Character.TriggerEntityAction(EntityActionType.Jump);
        }

        protected override void OnInputScroll(InputAction.CallbackContext context)
        {
            // do nothing
        }

        protected override void OnInputDestroyBuildable(InputAction.CallbackContext context)
        {
            // do nothing
        }

        protected override void OnInputInteract(InputAction.CallbackContext context)
        {
            if (!context.performed) return;

            // get interactable from handler
            var handler = Controller.gameObject.GetComponent<PlayerInteractableHandler>();
            // A missing handler component or nothing in range both end here without interacting.
            IInteractable interactable = handler?.GetInteractable();
            if (interactable == null) return;

            // trigger interaction
            interactable.OnInteract(Controller.Entity, true);
        }
        protected override void OnInputAttack(InputAction.CallbackContext context)
        {
            if (!context.performed) return;
            // A press during an attack is dropped rather than queued.
            if (Character.Context.IsAttacking) return;

            // A standing character first turns to the camera's yaw so the attack goes where the
            // player is looking; a moving one keeps its heading.
            if (!Character.Context.IsMoving)
            {
                FacePlayerTowardsTarget();
            }

            Character.TriggerEntityAction(EntityActionType.Attack);
        }
        protected override void OnInputBlock(InputAction.CallbackContext context)
        {
            // Started and performed both pass this check, so the arm and block-start actions can
            // fire more than once per press; only cancel ends the block.
            if (!context.canceled)
            {
                Character.TriggerEntityAction(EntityActionType.ArmWeapon);
                Character.TriggerEntityAction(EntityActionType.ArmShield);
                Character.TriggerEntityAction(EntityActionType.BlockStart);
            }
            else
            {
                Character.TriggerEntityAction(EntityActionType.BlockEnd);
            }
        }

        protected override void OnInputToggleWeapon(InputAction.CallbackContext context)
        {
            if (!context.performed) return;

            if (Character.Context.IsArmed)
            {
                Character.TriggerEntityAction(EntityActionType.DisarmWeapon);
            }
            else
            {
                Character.TriggerEntityAction(EntityActionType.ArmWeapon);
            }
        }

        protected override void OnInputTargetLock(InputAction.CallbackContext context)
        {
            if (!context.performed) return;

            if (Controller.Context.HasTargetLock)
            {
                // With no target data the action clears the current lock, so this press toggles it
                // off.
                Controller.Entity.TriggerEntityAction(EntityActionType.TargetLock);
            }
            else
            {
                // FindTarget may return null; that also leaves the character unlocked.
                Controller.Entity.TriggerEntityAction(EntityActionType.TargetLock,
                    PlayerTargetLock.FindTarget());
            }

            // align immediately with current input direction
            if (Controller.Context.IsMoving)
            {
                // HasTargetLock is read again after the action, so the move direction matches the
                // new state: raw input when locked, plain forward when freeform, as in
                // OnInputMove.
                if (Controller.Context.HasTargetLock)
                {
                    Controller.SetInputDirection(Controller.LastRawInputDirection);
                }
                else
                {
                    Controller.SetInputDirection(Vector3.forward);
                }
            }
        }

        protected override void OnInputClick(InputAction.CallbackContext context)
        {
            // do nothing
        }

        protected override void OnInputOther(InputAction.CallbackContext context)
        {
            // do nothing
        }

        private void FacePlayerTowardsTarget()
        {
            // Uses the camera's yaw only; pitch and roll are zeroed so the character stays
            // upright.
            var yaw = Systems.PlayerData.PlayerCameraController.Yaw;
            var euler = new Quaternion { eulerAngles = new Vector3(0, yaw, 0) };
            Controller.SetRotationOverride(euler);
        }
    }
}
