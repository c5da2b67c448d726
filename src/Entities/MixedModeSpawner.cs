/*
 * Abstract spawner whose TriggerSpawns spawns from three sources in order: a predefined pool
 * looked up by id, the chance pool and the weighted pool. Every source spawns from this GameObject
 * and SpawnShellCollider and reports through the inherited callbacks. Start prepares the weighted
 * pool before subclasses trigger spawns.
 */
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;
 
namespace IXNOREN.Entities
{
    public abstract class MixedModeSpawner : SpawnerBehaviour
    {
        [OdinSerialize] public ChanceSpawnPool ChanceSpawns = new ChanceSpawnPool();
        [OdinSerialize] public WeightedSpawnPool WeightedSpawns = new WeightedSpawnPool();
        public string PredefinedSpawnPool;

        protected override void Start()
        {
            base.Start();
            WeightedSpawns.Prepare();
        }

        protected void TriggerSpawns()
        {
            // The predefined-pool call passes no SpawnDelay, unlike the two calls below. Null is
            // passed for contact point and normal in all three.
            Systems.Spawns.SpawnFromPool(
                PredefinedSpawnPool, gameObject,
                SpawnShellCollider, null, null, OnEntitySpawned, OnItemSpawned, OnPrefabSpawned);

            Systems.Spawns.SpawnFromPool(
                ChanceSpawns, gameObject,
                SpawnShellCollider, null, null, SpawnDelay, OnEntitySpawned, OnItemSpawned, OnPrefabSpawned);

            Systems.Spawns.SpawnFromPool(
                WeightedSpawns, gameObject,
                SpawnShellCollider, null, null, SpawnDelay, OnEntitySpawned, OnItemSpawned, OnPrefabSpawned);
        }

        private static List<string> AllSpawnPoolIds => EditorAddressableList.SpawnPoolIds; 
        private static bool SpawnPoolIdsNotLoaded => AllSpawnPoolIds.Count == 0;
    }
}
