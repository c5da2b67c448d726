/*
 * A component that groups a chance pool and a weighted pool under an Id. TriggerSpawn spawns from
 * both pools for a given source, passing the optional contact point, contact normal and callbacks,
 * and it prepares the weighted pool on first use.
 */
using Sirenix.Serialization;
using System;
using UnityEngine;
using IXNOREN.Items;
 
namespace IXNOREN.Entities
{
    public class PredefinedSpawnPool : IXNORENBehaviour
    {
        [OdinSerialize] public ChanceSpawnPool SpawnPoolChance = new ChanceSpawnPool();
        [OdinSerialize] public WeightedSpawnPool SpawnPoolWeighted = new WeightedSpawnPool();

        public string Id;
        public int SpawnDelay = 2;
        
        private bool AreWeightedSpawnsPrepared;

        public void TriggerSpawn(GameObject source, Collider spawnShellCollider = null,
            Vector3? pointOfContact = null, Vector3? normalOfContact = null,
            Action<Entity> onEntitySpawned = null, Action<Item> onItemSpawned = null, Action<GameObject> onPrefabSpawned = null)
        {
            // The flag makes Prepare run only once per instance, on the first trigger rather than
            // at Start.
            if (!AreWeightedSpawnsPrepared)
            {
                SpawnPoolWeighted.Prepare();
                AreWeightedSpawnsPrepared = true;
            }

            Systems.Spawns.SpawnFromPool(SpawnPoolChance, source,
                spawnShellCollider, pointOfContact, normalOfContact, SpawnDelay, onEntitySpawned, onItemSpawned, onPrefabSpawned);
            Systems.Spawns.SpawnFromPool(SpawnPoolWeighted, source,
                spawnShellCollider, pointOfContact, normalOfContact, SpawnDelay, onEntitySpawned, onItemSpawned, onPrefabSpawned);
        }
    }
}
