/*
 * On each ready frame, sets the object's Y to the water level sampled at its X and Z.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class KeepAtWaterLevel : IXNORENBehaviour
	{
		private void Update()
		{
			if (IsUpdateReady() == false) return;

			float waterLevel = Scene.WaterManager.GetWaterLevel(transform.position.x, transform.position.z);
			transform.position = transform.position.SetY(waterLevel);
		}
	}
}
