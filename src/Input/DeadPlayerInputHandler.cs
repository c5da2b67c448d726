/*
 * Player input for Dead mode. Every callback is overridden with an empty body, so no movement,
 * combat, building, interaction or other action is taken while dead. It derives directly from
 * PlayerInputHandlerBase, so none of the game-mode handling is inherited. A new action added to
 * the base needs an empty override here too, or the base behaviour would apply to a dead player.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Entities;
using IXNOREN.Interactables;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public class DeadPlayerInputHandler : PlayerInputHandlerBase
    {
        public override object FactoryId => InputMode.Dead;

        public DeadPlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected DeadPlayerInputHandler() { }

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
