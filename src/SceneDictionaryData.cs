/*
 * Pairs a scene prefab's addressable resource with its Scene component. Refresh re-reads the
 * component while the resource is not yet Ready, reports whether it is Ready, and returns false
 * when there is no resource.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN
{
  public sealed class SceneDictionaryData : IResourceDictionaryData
  {
    public Scene Descriptor;
    public AddressableResource<GameObject> PrefabResource;
    
    public bool Refresh()
    {
      if (PrefabResource == null) return false;
      
      if (!PrefabResource.Ready)
      {
        var prefab = PrefabResource.GetGameObject();
        Descriptor = prefab?.GetComponent<Scene>();
      }

      return PrefabResource.Ready;
    }
  }
}
