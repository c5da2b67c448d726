/*
 * Base for vehicle parts: Vehicle is null until the controller calls OnVehicleSet, and the enter
 * and exit hooks do nothing by default.
 */
using IXNOREN.Input;

namespace IXNOREN.Entities.Vehicles
{
	public abstract class VehicleBehaviour : IXNORENBehaviour
	{
		public VehicleController Vehicle { get; private set; }
		
		public virtual void OnVehicleSet(VehicleController vehicle)
		{
			Vehicle = vehicle;
		}

		public virtual void OnEntityEnteredVehicle(Entity entity) { }
		public virtual void OnEntityExitedVehicle(Entity entity) { }
	}
}
