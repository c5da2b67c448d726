using System.Collections.Generic;
using IXNOREN.World;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the fog volumes the renderer draws in its depth fog pass. The drawing is the renderer's
    /// own; this keeps the register of volumes.
    /// </summary>
    public static class DepthFogPass
    {
        private static readonly List<DepthFog> FogVolumes = new List<DepthFog>();

        public static void AddFogVolume(DepthFog item)
        {
            FogVolumes.Add(item);
        }

        public static void RemoveFogVolume(DepthFog item)
        {
            FogVolumes.Remove(item);
        }
    }
}
