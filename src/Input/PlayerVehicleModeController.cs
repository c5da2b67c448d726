/*
 * Logic sub-controller for Vehicle mode. Every hook is empty, so no look or target-lock updates
 * run while in a vehicle.
 */
namespace IXNOREN.Input
{
    public class PlayerVehicleModeController : PlayerSubControllerBase
    {
        public PlayerVehicleModeController(PlayerController controller) : base(controller)
        {
        }

        public override void OnStart()
        {
        }

        public override void OnStop()
        {
        }

        public override void OnUpdate()
        {
        }

        public override void OnFixedUpdate()
        {
        }
    }
}
