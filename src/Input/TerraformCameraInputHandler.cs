/*
 * Terraform-mode camera input, identical to the game camera (zoom, look, yaw follow, lock follow)
 * apart from its factory key.
 */
namespace IXNOREN.Input
{
    public class TerraformCameraInputHandler : GameCameraInputHandler
    {
        public override object FactoryId => InputMode.Terraform;

        public TerraformCameraInputHandler(CameraController controller) : base(controller)
        {
        }

        protected TerraformCameraInputHandler() { }
    }
}
