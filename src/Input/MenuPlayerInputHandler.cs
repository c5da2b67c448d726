/*
 * Player input for Menu mode. Every callback is overridden with an empty body, so menu navigation
 * can't move the character or trigger any action. The class derives straight from
 * PlayerInputHandlerBase, so no game-mode behaviour is inherited. Any new action added to the base
 * needs its own empty override here to stay inert.
 */
using UnityEngine.InputSystem;

namespace IXNOREN.Input
{
    public class MenuPlayerInputHandler : PlayerInputHandlerBase
    {
        public override object FactoryId => InputMode.Menu;

        public MenuPlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected MenuPlayerInputHandler() { }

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
