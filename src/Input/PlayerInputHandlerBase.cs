/*
 * Base for per-mode player input handlers. OnInput routes each action by name to an abstract
 * method that subclasses implement. An optional Interceptor sees every action first: returning
 * true consumes it, while false or a null interceptor lets the handler's own method run. Create
 * asks a factory shared by all handlers for a handler for an InputMode, and each subclass reports
 * its mode through FactoryId.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public abstract class PlayerInputHandlerBase : IFactoryBuildable
    {
        /// <summary>
        /// Static, so a single factory instance serves every handler type.
        /// </summary>
        private static readonly Factory<PlayerInputHandlerBase> Factory = new Factory<PlayerInputHandlerBase>();

        public CharacterEntity Character { get; private set; }

        public PlayerController Controller { get; private set; }

        public GameManager Systems => Controller.Systems;

        public IPlayerInputInterceptor Interceptor { get; set; }

        public abstract object FactoryId { get; }

        public PlayerInputHandlerBase(PlayerController controller)
        {
            Controller = controller;
            // The as cast leaves Character null when the controller's entity is not a
            // CharacterEntity.
            Character = Controller.Entity as CharacterEntity;
        }

        /// <summary>
        /// Leaves Controller and Character unset, and Systems reads through Controller.
        /// </summary>
        protected PlayerInputHandlerBase()
        {
        }

        public void OnInput(InputAction.CallbackContext context)
        {
            // Actions are matched by name string. "Run" goes to OnInputSprint, and any unlisted
            // name goes to OnInputOther.
            switch (context.action.name) {
                case "Click":
                    // With no interceptor, the null-conditional call yields null, which is not
                    // true, so the handler's own method runs.
                    if (Interceptor?.OnInputClick(context) != true) OnInputClick(context);
                    return;
                case "Attack":
                    if (Interceptor?.OnInputAttack(context) != true) OnInputAttack(context);
                    return;
                case "Block":
                    if (Interceptor?.OnInputBlock(context) != true) OnInputBlock(context);
                    return;
                case "Move":
                    if (Interceptor?.OnInputMove(context) != true) OnInputMove(context);
                    return;
                case "Run":
                    if (Interceptor?.OnInputRun(context) != true) OnInputSprint(context);
                    return;
                case "Jump":
                    if (Interceptor?.OnInputJump(context) != true) OnInputJump(context);
                    return;
                case "Scroll":
                    if (Interceptor?.OnInputScroll(context) != true) OnInputScroll(context);
                    return;
                case "DestroyBuildable":
                    if (Interceptor?.OnInputDestroyBuildable(context) != true) OnInputDestroyBuildable(context);
                    return;
                case "Interact":
                    if (Interceptor?.OnInputInteract(context) != true) OnInputInteract(context);
                    return;
                case "ToggleWeapon":
                    if (Interceptor?.OnInputToggleWeapon(context) != true) OnInputToggleWeapon(context);
                    return;
                case "TargetLock":
                    if (Interceptor?.OnInputTargetLock(context) != true) OnInputTargetLock(context);
                    return;
                default:
                    if (Interceptor?.OnInputOther(context) != true) OnInputOther(context);
                    return;
            }
        }

        protected abstract void OnInputClick(InputAction.CallbackContext context);

        protected abstract void OnInputAttack(InputAction.CallbackContext context);

        protected abstract void OnInputBlock(InputAction.CallbackContext context);

        protected abstract void OnInputMove(InputAction.CallbackContext context);

        protected abstract void OnInputSprint(InputAction.CallbackContext context);

        protected abstract void OnInputJump(InputAction.CallbackContext context);

        protected abstract void OnInputScroll(InputAction.CallbackContext context);

        protected abstract void OnInputDestroyBuildable(InputAction.CallbackContext context);

        protected abstract void OnInputInteract(InputAction.CallbackContext context);

        protected abstract void OnInputToggleWeapon(InputAction.CallbackContext context);

        protected abstract void OnInputTargetLock(InputAction.CallbackContext context);

        protected abstract void OnInputOther(InputAction.CallbackContext context);

        /// <summary>
        /// Returns whatever the shared factory builds for mode, with controller passed along.
        /// </summary>
        public static PlayerInputHandlerBase Create(PlayerController controller, InputMode mode) =>
            Factory.Build(mode, controller);
    }
}
