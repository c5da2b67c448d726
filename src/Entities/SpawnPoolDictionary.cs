using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Utils;
using Logger = IXNOREN.Logger;

namespace IXNOREN.Entities;

/// <summary>
/// Dictionary of spawn pool ids and their mapping to the spawn pool prefab.
/// </summary>
public sealed class SpawnPoolDictionary : ResourceMapBase<GameObject> {
    /// <summary>
    /// Addressable label used to load every spawn pool prefab.
    /// </summary>
    public const string SpawnPoolAddressableLabel = "SpawnPools";
    
    /// <summary>
    /// Spawn pool mapping dictionary of pool id to pool data.
    /// </summary>
    private Dictionary<string, SpawnPoolDictionaryData> SpawnPoolMap = new();

    protected override void PopulateResources() {
        Logger.Info("SpawnPoolDictionary.PopulateResources");
        SpawnPoolMap = new Dictionary<string, SpawnPoolDictionaryData>();
        Resources = new SimpleAddressableCollection<GameObject>(SpawnPoolAddressableLabel);
        Resources.Prepare();
    }
    
    /// <summary>
    /// Rejects resources with no PredefinedSpawnPool, an empty id, or an id that matches an earlier
    /// one case-insensitively. The first pool with a given id stays mapped.
    /// </summary>
    protected override bool AssignMappingFromResource(AddressableResource<GameObject> resource) {
        var sp = resource.GetGameObject()?.GetComponent<PredefinedSpawnPool>();
        if (sp == null) {
            Logger.Error("SpawnPoolDictionary.AssignMappinFromResource resource labeled as a spawn pool missing PredefinedSpawnPool component.");
            return false;
        }
        if (string.IsNullOrEmpty(sp.Id)) {
            Logger.Error("SpawnPoolDictionary.AssignMappinFromResource resource labeled as spawn pool missing ID.");
            return false;
        }
        var data = new SpawnPoolDictionaryData {
            SpawnPool = sp,
            PrefabResource = resource
        };
        // Keys are lowercased so that lookups ignore case.
        var key = sp.Id.ToLower();
        if (SpawnPoolMap.ContainsKey(key)) {
            Logger.Error("Duplicate key '" + key + "' specified in Spawn Pool Dictionary.");
            return false;
        }
        SpawnPoolMap[key] = data;
        return true;
    }

    /// <summary>
    /// Returns the prefab mapped to the given pool id.
    /// </summary>
    /// <param name="poolId">The id of the pool to find the prefab for.</param>
    /// <returns>Prefab mapped to the given pool id.</returns>
    public GameObject GetPrefab(string poolId) {
        return GetMetadata(poolId)?.PrefabResource?.GetGameObject();
    }
    
    public PredefinedSpawnPool GetSpawnPool(string poolId) {
        return GetMetadata(poolId)?.SpawnPool;
    }

    /// <summary>
    /// Returns null for a null, empty or unknown id. Refresh is called on every lookup so a pool
    /// whose resource was not yet ready is re-read.
    /// </summary>
    public SpawnPoolDictionaryData GetMetadata(string poolId) {
        var id = poolId?.ToLower();
        if (string.IsNullOrEmpty(id) || !SpawnPoolMap.ContainsKey(id)) {
            return null;
        }
        var metadata = SpawnPoolMap[id];
        metadata.Refresh();
        return metadata;
    }

    /// <summary>
    /// Returns a sorted list of all mapped pool ids from the Spawn Pool Dictionary.
    /// </summary>
    /// <returns>Sorted list of all mapped pool ids from the Spawn Pool Dictionary.</returns>
    public List<string> GetAllIds() {
        var idList = SpawnPoolMap.Keys.ToList();
        idList.Sort();
        return idList;
    }
}

/// <summary>
/// Pairs a pool component with the addressable resource it was loaded from.
/// </summary>
public sealed class SpawnPoolDictionaryData : IResourceDictionaryData {
    public PredefinedSpawnPool SpawnPool;
    public AddressableResource<GameObject> PrefabResource;
    
    /// <summary>
    /// Re-reads the pool component only while the resource is not ready, and returns the readiness
    /// after that.
    /// </summary>
    public bool Refresh() {
        if (PrefabResource == null) {
            return false;
        }
        if (!PrefabResource.Ready) {
            var go = PrefabResource.GetGameObject();
            SpawnPool = go?.GetComponent<PredefinedSpawnPool>();
        }
        return PrefabResource.Ready;
    }
}
