/*
 * Tracks which zone and region ids contain this object, looked up from its X and Z on physics
 * steps that are not throttled. Lookups happen only after VectorEquals with tolerance 1 finds that
 * the position changed. Missing zones or regions show as N/A.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevWhereAmI : IXNORENBehaviour {
        private string Zone;
        private string Region;
        private UnityEngine.Vector3 LastPosition;

        public override bool ShouldThrottle => true;

        private void FixedUpdate() {
            if(IsThrottled()) {
                return;
            }

            if(!LastPosition.VectorEquals(gameObject.transform.position, 1f)) {
                LastPosition = gameObject.transform.position;
                Zone = Systems.World.ZoneMap.GetZoneAt(LastPosition.x, LastPosition.z)?.Id ?? "N/A";
                Region = Systems.World.RegionMap.GetRegionAt(LastPosition.x, LastPosition.z)?.Id ?? "N/A";
            }
        }
    }
}
