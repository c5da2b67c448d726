/*
 * Abstract root of the per-mode camera input handlers. A single static factory is shared by every
 * subclass, and Create picks the subclass whose FactoryId matches the requested InputMode. Each
 * handler holds the CameraController it steers and receives scroll, mouse look and gamepad look
 * callbacks plus a per-update hook.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public abstract class CameraInputHandlerBase : IFactoryBuildable
    {
        private static readonly Factory<CameraInputHandlerBase> Factory = new Factory<CameraInputHandlerBase>();
        public abstract object FactoryId { get; }

        public CameraController Controller { get; private set; }

        public CameraInputHandlerBase(CameraController controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Leaves Controller null; only the public constructor binds a camera.
        /// </summary>
        protected CameraInputHandlerBase(){}

        public static CameraInputHandlerBase Create(CameraController controller, InputMode mode)
        {
            return Factory.Build(mode, controller);
        }

        public abstract void OnUpdate();

        public abstract void OnInputScroll(InputAction.CallbackContext context);

        public abstract void OnInputLook(InputAction.CallbackContext context);

        public abstract void OnInputLookGamepad(InputAction.CallbackContext context);

        /// <summary>
        /// fromMouse tells implementations which sensitivity, invert and time-scaling settings to
        /// apply.
        /// </summary>
        public abstract void UpdateYawPitch(Vector2 mouseDelta, bool fromMouse);
    }
}
