/*
 * Vehicle-mode camera input, identical to the game camera (zoom, look, yaw follow, lock follow)
 * apart from its factory key.
 */
namespace IXNOREN.Input
{
    public class VehicleCameraInputHandler : GameCameraInputHandler
    {
        public override object FactoryId => InputMode.Vehicle;

        public VehicleCameraInputHandler(CameraController controller) : base(controller)
        {
        }

        protected VehicleCameraInputHandler(){}
    }
}
