/*
 * Assigns the configured region to every cell of the zone's square area, offset by the zone
 * origin. If the region id does not resolve to a valid key, GetRegionKey logs an error and this
 * module changes nothing.
 */
using UnityEngine;

namespace IXNOREN.World
{
	public sealed class WGTerrainRegionFlatModule : WGTerrainRegionModuleBase
	{
		public override string Name => $"Region Flat";
		public override void Generate()
		{
			if (!GetRegionKey(out int regionKey)) {
				return;
			}
			Systems.World.RegionMap.SetRegionAreaMultithreaded(
				regionKey,
				Zone.OriginOffsetX,
				Zone.OriginOffsetZ,
				Zone.ZoneDimensions,
				Zone.ZoneDimensions,
				Zone.ZoneSegmentDimensions);
		}
	}
}
