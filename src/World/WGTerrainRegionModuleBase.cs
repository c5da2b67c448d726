/*
 * Base for modules that paint a region into the world region map. RegionId is resolved to a key
 * through the region map, and Setup stores that key in RegionKey for subclasses. TearDown and
 * Apply are empty, so region modules do their work in Generate.
 */
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public abstract class WGTerrainRegionModuleBase : WGModuleBase
    {
        public string RegionId;
        
        protected int RegionKey;
        private static List<string> AllRegionIds => EditorAddressableList.RegionIds;
        private static bool RegionIdsNotLoaded => AllRegionIds.Count == 0;

        public override void Setup()
        {
            GetRegionKey(out RegionKey);
        }

        public override void TearDown()
        {
            
        }

        public override void Apply()
        {
            
        }

        /// <summary>
        /// Returns false and logs an error when the id does not map to a valid key; regionKey
        /// receives the looked-up value in either case.
        /// </summary>
        protected bool GetRegionKey(out int regionKey)
        {
            regionKey = Systems.World.RegionMap.GetRegionKeyForId(RegionId);
            if (!Systems.World.RegionMap.IsValidRegionKey(regionKey)) {
                Logger.Error($"Invalid Region '{RegionId}' specified in {nameof(WGTerrainRegionFlatModule)}.");
                return false;
            }
            
            return true;
        }
    }
}
