/*
 * Camera input for Build mode: it behaves like the normal game camera, but the scroll wheel is
 * disabled so scrolling never zooms.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace IXNOREN.Input
{
    public class BuildCameraInputHandler : GameCameraInputHandler
    {
        public override object FactoryId => InputMode.Build;

        public BuildCameraInputHandler(CameraController controller) : base(controller)
        {
        }

        protected BuildCameraInputHandler() { }

        /// <summary>
        /// Left empty so Build mode keeps a fixed zoom; the player-side Build handler uses scroll
        /// to rotate the placement preview instead.
        /// </summary>
        public override void OnInputScroll(InputAction.CallbackContext context)
        {
            // do nothing
        }
    }
}
