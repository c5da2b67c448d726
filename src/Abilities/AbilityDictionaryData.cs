/*
 * Dictionary entry that pairs an ability descriptor with its addressable prefab resource. Refresh
 * reports whether the resource is ready. While it is not ready, Refresh re-reads the descriptor
 * from the prefab's view component, which sets it to null when no game object or view is found.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Abilities
{
    public sealed class AbilityDictionaryData : IResourceDictionaryData
    {
        public AbilityDescriptor Descriptor;
        
        public AddressableResource<GameObject> PrefabResource;
        
        public bool Refresh()
        {
            if (PrefabResource == null)
            {
                return false;
            }
            
            if (!PrefabResource.Ready)
            {
                var go = PrefabResource.GetGameObject();
                Descriptor = go?.GetComponent<AbilityDescriptorView>()?.ToDescriptor();
            }
            
            return PrefabResource.Ready;
        }
    }
}
