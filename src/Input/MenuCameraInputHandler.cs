/*
 * Camera input for Menu mode: every callback and the per-update hook are empty, so the camera
 * neither moves nor zooms while a menu is open.
 */
using UnityEngine.InputSystem;

namespace IXNOREN.Input
{
    public class MenuCameraInputHandler : CameraInputHandlerBase
    {
        public override object FactoryId => InputMode.Menu;

        public MenuCameraInputHandler(CameraController controller) : base(controller)
        {
        }

        protected MenuCameraInputHandler(){}

        public override void OnUpdate()
        {
        }

        public override void OnInputScroll(InputAction.CallbackContext context)
        {
        }

        public override void OnInputLook(InputAction.CallbackContext context)
        {
        }

        public override void OnInputLookGamepad(InputAction.CallbackContext context)
        {
        }

        public override void UpdateYawPitch(UnityEngine.Vector2 mouseDelta, bool fromMouse)
        {
        }
    }
}
