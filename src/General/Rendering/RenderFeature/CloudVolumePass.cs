using System.Collections.Generic;

namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// Holds the cloud volumes the renderer draws in its cloud volume pass. The drawing is the
    /// renderer's own; this keeps the register of volumes.
    /// </summary>
    public static class CloudVolumePass
    {
        private static readonly List<CloudVolumeRenderer> CloudVolumes = new List<CloudVolumeRenderer>();

        public static void AddCloudVolume(CloudVolumeRenderer item)
        {
            CloudVolumes.Add(item);
        }

        public static void RemoveCloudVolume(CloudVolumeRenderer item)
        {
            CloudVolumes.Remove(item);
        }
    }
}
