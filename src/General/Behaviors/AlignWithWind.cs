/*
 * Turns the object to face the scene's local wind direction, once at start and again on each
 * unthrottled frame while the scene is ready.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.Behaviors
{
	public sealed class AlignWithWind : IXNORENBehaviour
	{
		public override bool ShouldThrottle => true;

		private void Start()
		{
			Align();
		}

		private void Update()
		{
			if (!SceneReady() || IsThrottled()) return;

			Align();
		}

		private void Align()
		{
			UnityEngine.Vector2 windDir = Scene.Environment.Wind.LocalWindDirection;

			transform.forward = windDir.xny();
			transform.up = UnityEngine.Vector3.up;
		}
	}
}
