/*
 * Indexes scene prefabs loaded as addressables under the Scene label by the lower-cased Id of
 * their Scene component. PopulateResources resets the map and starts preparing the collection.
 * AssignMappingFromResource then rejects, with a logged error, any resource lacking a Scene
 * component, lacking an Id, or repeating an existing Id. Lookups lower-case the requested id, so
 * they ignore case, and refresh the entry before returning it.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using IXNOREN.Entities;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN
{
  public sealed class SceneDictionary : ResourceMapBase<GameObject>
  {
    protected override void PopulateResources()
    {
      Logger.Info("SceneDictionary.PopulateResources");
      SceneMap = new Dictionary<string, SceneDictionaryData>();
      Resources = new SimpleAddressableCollection<GameObject>("Scene");
      Resources.Prepare();
    }

    protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource)
    {
      var scene = resource.GetGameObject()?.GetComponent<Scene>();
      if (scene == null)
      {
        Logger.Error("SceneDictionary.AssignMappinFromResource resource labeled as scene missing Scene component.");
        return false;
      }
      
      if (string.IsNullOrEmpty(scene.Id))
      {
        Logger.Error("SceneDictionary.AssignMappinFromResource resource labeled as scene missing ID.");
        return false;
      }

      // Format data for storage
      var data = new SceneDictionaryData
      {
        Descriptor = scene,
        PrefabResource = resource
      };

      // Keys are lower-cased, so ids such as Harbor and harbor collide; the second one is refused
      // and the first mapping is kept.
      var key = scene.Id.ToLower();

      if (SceneMap.ContainsKey(key))
      {
        Logger.Error($"Duplicate key '{key}' specified in Scene Dictionary.");
        return false;
      }

      SceneMap[key] = data;
      return true;
    }

    public GameObject GetPrefab(string sceneId)
    {
      return GetMetadata(sceneId)?.PrefabResource?.GetGameObject();
    }

    public SceneDictionaryData GetMetadata(string sceneId)
    {
      // A null or empty id, or one not in the map, returns null; otherwise the entry is refreshed,
      // which may re-read its Scene descriptor.
      var key = sceneId?.ToLower();
      if (string.IsNullOrEmpty(key) || !SceneMap.ContainsKey(key))
        return default;
      
      var data = SceneMap[key];
      data.Refresh();
      return data;
    }
    
    /// <summary>
    /// Returns the lower-cased ids in sorted order, as a new list the caller may change.
    /// </summary>
    public List<string> GetAllIds()
    {
      var ids = SceneMap.Keys.ToList();
      ids.Sort();
      return ids;
    }

    Dictionary<string, SceneDictionaryData> SceneMap = new Dictionary<string, SceneDictionaryData>();
  }
}
