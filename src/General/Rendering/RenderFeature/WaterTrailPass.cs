using System.Collections.Generic;
using IXNOREN.Entities;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the water trails the renderer draws in its water trail pass. The drawing is the
    /// renderer's own; this keeps the register of trails.
    /// </summary>
    public static class WaterTrailPass
    {
        private static readonly List<WaterTrail> WaterTrails = new List<WaterTrail>();

        public static void AddWaterTrail(WaterTrail item)
        {
            WaterTrails.Add(item);
        }

        public static void RemoveWaterTrail(WaterTrail item)
        {
            WaterTrails.Remove(item);
        }
    }
}
