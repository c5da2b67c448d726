/*
 * Pairs a terrain layer descriptor with its addressable prefab and integer key. While the resource
 * is not ready, Refresh re-reads the descriptor from the prefab's TerrainLayerView, and it returns
 * whether the resource is ready.
 */
namespace IXNOREN.World
{
    public sealed class TerrainLayerDictionaryData : IXNOREN.Utils.IResourceDictionaryData
    {
        public TerrainLayerDescriptor Descriptor;
        public IXNOREN.Utils.AddressableResource<UnityEngine.GameObject> PrefabResource;
        public int Key;

        public bool Refresh()
        {
            if (PrefabResource == null)
            {
                return false;
            }

            if (!PrefabResource.Ready)
            {
                var obj = PrefabResource.GetGameObject();
                Descriptor = obj?.GetComponent<TerrainLayerView>()?.Descriptor;
            }

            return PrefabResource.Ready;
        }
    }
}
