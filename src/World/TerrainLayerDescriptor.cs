/*
 * Describes a terrain layer by Id, its surface settings and its list of detail layer descriptors;
 * the list is serialized through Odin.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
namespace IXNOREN.World
{
    public sealed class TerrainLayerDescriptor
    {
        public string Id;
        public SurfaceLayerDescriptor SurfaceDescriptor = new SurfaceLayerDescriptor();
        [OdinSerialize]
        public List<DetailLayerDescriptor> DetailDescriptors = new List<DetailLayerDescriptor>();
    }
}
