/*
 * Player input handler for vehicle mode. It ignores every action except Interact. On the performed
 * phase, Interact finds the PlayerInteractableHandler on the controller's GameObject and calls
 * OnInteract on its current candidate. The candidate is the aimed-at object when there is one,
 * otherwise the nearby one.
 */
using UnityEngine.InputSystem;

namespace IXNOREN.Input
{
    public class VehiclePlayerInputHandler : PlayerInputHandlerBase
    {
        public override object FactoryId => InputMode.Vehicle;

        public VehiclePlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected VehiclePlayerInputHandler() : base()
        {
        }

        protected override void OnInputClick(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputAttack(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputBlock(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputMove(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputSprint(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputJump(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputScroll(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputDestroyBuildable(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputInteract(InputAction.CallbackContext context)
        {
            // Started and canceled phases return here, so only the performed phase leads to an
            // interaction.
            if (!context.performed)
                return;

            var interactor = Controller.gameObject.GetComponent<PlayerInteractableHandler>();
            var interactable = interactor?.GetInteractable();

            // Nothing happens when the component is missing or has no candidate.
            if (interactable == null)
                return;

            interactable.OnInteract(Controller.Entity, true);
        }

        protected override void OnInputToggleWeapon(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputTargetLock(InputAction.CallbackContext context)
        {
        }

        protected override void OnInputOther(InputAction.CallbackContext context)
        {
        }
    }
}
