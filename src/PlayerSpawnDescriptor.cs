/*
 * Plain fields naming the player resource and the start scene, zone and region.
 */
namespace IXNOREN
{
	public sealed class PlayerSpawnDescriptor
	{
		public string PlayerResourceId;
		public string StartScene;
		public string StartZone;
		public string StartRegion;
		public bool ForceStartOnLand;
	}
}
