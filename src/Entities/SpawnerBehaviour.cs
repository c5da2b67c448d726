/*
 * Base for spawners attached to an entity. SpawnIndividual spawns one descriptor from this
 * GameObject within SpawnShellCollider, passing SpawnDelay, and routes the result to the virtual
 * callbacks. The default callbacks do nothing.
 */
using System;
using UnityEngine;
using IXNOREN.Items;
using IXNOREN.Utils;
 
namespace IXNOREN.Entities
{
    public abstract class SpawnerBehaviour : EntityBehaviour
    {
        public Collider SpawnShellCollider;

        public int SpawnDelay = 2;

        /// <summary>
        /// No contact point or normal is passed. The supplied rng is used for this spawn.
        /// </summary>
        protected void SpawnIndividual(SpawnDescriptor spawn, System.Random rng)
        {
            Systems.Spawns.SpawnIndividual(
                spawn, rng, gameObject, SpawnShellCollider, null, null, SpawnDelay,
                OnEntitySpawned, OnItemSpawned, OnPrefabSpawned);
        }

        protected virtual void OnEntitySpawned(Entity entity) { }
        protected virtual void OnItemSpawned(Item item) { }
        protected virtual void OnPrefabSpawned(GameObject go) { }
    }
}
