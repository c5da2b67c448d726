/*
 * Exposes a terrain layer descriptor as a component that the dictionary reads from each layer
 * prefab.
 */
namespace IXNOREN.World
{
    public sealed class TerrainLayerView : IXNORENBehaviour
    {
        public TerrainLayerDescriptor Descriptor = new TerrainLayerDescriptor();
    }
}
