/*
 * Receives player actions from Unity's input system, with one handler per action such as click,
 * attack, block, move, jump and interact, plus OnInputOther for the remaining actions; each
 * handler takes the action's callback context and returns a bool result.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace IXNOREN.Input
{
    public interface IPlayerInputInterceptor
    {
        public bool OnInputClick(InputAction.CallbackContext context);
        public bool OnInputAttack(InputAction.CallbackContext context);
        public bool OnInputBlock(InputAction.CallbackContext context);
        public bool OnInputMove(InputAction.CallbackContext context);
        public bool OnInputRun(InputAction.CallbackContext context);
        public bool OnInputJump(InputAction.CallbackContext context);
        public bool OnInputScroll(InputAction.CallbackContext context);
        public bool OnInputDestroyBuildable(InputAction.CallbackContext context);
        public bool OnInputInteract(InputAction.CallbackContext context);
        public bool OnInputToggleWeapon(InputAction.CallbackContext context);
        public bool OnInputTargetLock(InputAction.CallbackContext context);
        public bool OnInputOther(InputAction.CallbackContext context);
    }
}
