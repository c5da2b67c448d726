/*
 * Pairs a region prefab resource with the RegionDescriptor found on its GameObject. Refresh
 * retries that lookup while the resource is not ready and reports whether it is ready, returning
 * false when there is no resource.
 */
namespace IXNOREN.World
{
    public sealed class RegionDictionaryData : IXNOREN.Utils.IResourceDictionaryData
    {
        public RegionDescriptor Descriptor;
        public IXNOREN.Utils.AddressableResource<UnityEngine.GameObject> PrefabResource;

        public bool Refresh()
        {
            if (PrefabResource != null)
            {
                if (!PrefabResource.Ready)
                {
                    var go = PrefabResource.GetGameObject();
                    Descriptor = go?.GetComponent<RegionDescriptor>();
                }

                return PrefabResource.Ready;
            }

            return false;
        }
    }
}
