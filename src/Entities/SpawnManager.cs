/*
 * Builds a spawn pool dictionary on Initialize, finishes its mappings from Update once loading is
 * complete, and turns spawn pools into spawned entities, items and prefabs. The pool overloads
 * choose descriptors: a chance pool may keep several, each rolling its own count, while a weighted
 * pool picks exactly one. Each chosen spawn goes through SpawnIndividual, which works out one
 * position, rotation, scale and parent from the source object and the descriptor. It then passes
 * them to three paths: entity and item spawns are queued on Systems.DelayedActions with
 * spawnDelay, while a prefab is instantiated at once.
 */
using System;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities; 

/// <summary>
/// Spawn manager for handling the spawning of entities and other game objects at runtime.
/// </summary>
public sealed class SpawnManager : IXNORENBehaviour, ISystemManager {
    /// <summary>
    /// Whether the spawn manager is ready or not.
    /// </summary>
    public bool IsReady => (SpawnPoolDictionary?.Ready).GetValueOrDefault();
    
    /// <summary>
    /// Dictionary containing spawn pools for reference.
    /// </summary>
    public SpawnPoolDictionary SpawnPoolDictionary { get; private set; }
    
    /// <summary>
    /// Initializes the spawn manager.
    /// </summary>
    /// <returns>True if initialization was successful, otherwise false.</returns>
    public bool Initialize() {
        // A new dictionary replaces any earlier one on every call, and the result of Populate
        // decides whether initialization counts as successful.
        SpawnPoolDictionary = new SpawnPoolDictionary();
        return SpawnPoolDictionary.Populate();
    }

    /// <summary>
    /// Called after the initialization cycle of all game systems has completed to perform post-initialization tasks.
    /// </summary>
    public void PostInitialize() {
        
    }

    /// <summary>
    /// Shuts down the spawn manager.
    /// </summary>
    /// <returns>True if shutdown was successful, otherwise false.</returns>
    public bool Shutdown() {
        SpawnPoolDictionary.UnloadAll();
        return true;
    }

    /// <summary>
    /// Polls every frame because resources load over time; mappings can only be assigned once the
    /// loaded resources exist.
    /// </summary>
    private void Update() {
        // Still null before Initialize has run, so Update must not touch the dictionary yet.
        if (SpawnPoolDictionary == null) {
            return;
        }
        // AssignMappings is called on every frame where the status reads LoadingComplete.
        if (SpawnPoolDictionary.Status == ResourceMapStatus.LoadingComplete) {
            SpawnPoolDictionary.AssignMappings();
        }
    }

    public bool SpawnFromPool(ChanceSpawnPool pool, 
        GameObject source, 
        Collider spawnShellCollider,
        Vector3? pointOfContact = null, 
        Vector3? normalOfContact = null,
        int spawnDelay = 2,
        Action<Entity> onEntitySpawned = null,
        Action<Items.Item> onItemSpawned = null,
        Action<GameObject> onPrefabSpawned = null) {

        // A null or empty pool spawns nothing and returns false; a non-empty pool returns true
        // even when no chance roll succeeds.
        if (pool == null || pool.Count == 0) {
            return false;
        }
        
        // Each descriptor that passes its chance roll gets its own count between MinCount and
        // MaxCount, so one call can spawn several different kinds.
        foreach (var chance in pool.Select(Systems.Random)) {
            var individualSpawns = Systems.Random.NextInclusiveRange(chance.MinCount, chance.MaxCount);
            for (var i = 0; i < individualSpawns; i++) {
                SpawnIndividual(chance, Systems.Random, source, spawnShellCollider, pointOfContact, normalOfContact, spawnDelay, onEntitySpawned, onItemSpawned, onPrefabSpawned);
            }
        }
        
        return true;
    }
    
    public bool SpawnFromPool(WeightedSpawnPool pool, 
        GameObject source, 
        Collider spawnShellCollider,
        Vector3? pointOfContact = null, 
        Vector3? normalOfContact = null,
        int spawnDelay = 2,
        Action<Entity> onEntitySpawned = null,
        Action<Items.Item> onItemSpawned = null,
        Action<GameObject> onPrefabSpawned = null) {

        if (pool == null || pool.Count == 0) {
            return false;
        }

        // Only one descriptor is picked per call, and its count applies to it alone. Select reads
        // the weighted array that Prepare builds, so Prepare must have run on this pool first.
        var weighted = pool.Select(Systems.Random);
        var individualSpawns = Systems.Random.NextInclusiveRange(weighted.MinCount, weighted.MaxCount);
        for (var i = 0; i < individualSpawns; i++) {
            SpawnIndividual(weighted, Systems.Random, source, spawnShellCollider, pointOfContact, normalOfContact, spawnDelay, onEntitySpawned, onItemSpawned, onPrefabSpawned);
        }

        return true;
    }
    
    /// <summary>
    /// The id is lowercased by the dictionary lookup, so it is matched without regard to case. An
    /// empty or unknown id returns false.
    /// </summary>
    public bool SpawnFromPool(string poolId, 
        GameObject source, 
        Collider spawnShellCollider,
        Vector3? pointOfContact = null, 
        Vector3? normalOfContact = null,
        Action<Entity> onEntitySpawned = null,
        Action<Items.Item> onItemSpawned = null,
        Action<GameObject> onPrefabSpawned = null) {

        var pool = SpawnPoolDictionary.GetSpawnPool(poolId);
        if (pool == null) {
            return false;
        }

        pool.TriggerSpawn(source, 
            spawnShellCollider, 
            pointOfContact, 
            normalOfContact, 
            onEntitySpawned, 
            onItemSpawned, 
            onPrefabSpawned);

        return true;
    }

    public void SpawnIndividual(
        SpawnDescriptor spawn,
        System.Random rng,
        GameObject source,
        Collider spawnShellCollider,
        Vector3? pointOfContact,
        Vector3? normalOfContact,
        int spawnDelay,
        Action<Entity> onEntitySpawned,
        Action<Items.Item> onItemSpawned,
        Action<GameObject> onPrefabSpawned) {
        
        /* BASIC SPAWN SETTINGS */
        var position = source.transform.position;
        // Falls back to the transform pivot when the source has no MeshRenderer.
        if (spawn.UseRenderBoundsCenterAsPosition) {
            var renderer = source.GetComponent<MeshRenderer>();
            if (renderer != null) {
                position = renderer.bounds.center;
            }
        }
        
        // Without an explicit shell, the source's own collider is used, so random-within-shell
        // spawning still works for self-contained objects.
        spawnShellCollider = spawnShellCollider ?? source.GetComponent<Collider>();
        // A random point in the shell replaces every earlier position choice, and the contact
        // point and offsets are then ignored.
        if (spawn.SpawnRandomWithinShell && spawnShellCollider != null) {
            position = MathUtils.RandomPointInCollider(rng, spawnShellCollider, source.transform.rotation);
        } else {
            // The contact point overrides both the pivot and the render-bounds centre.
            if (spawn.SpawnAtContact && pointOfContact != null) {
                position = pointOfContact.Value;
            }
            // Offsets apply only when SpawnOffsetMax is non-zero, so a Min set alone with Max at
            // zero is ignored.
            if (!MathUtils.IsZero(spawn.SpawnOffsetMax)) {
                var offset = spawn.SpawnOffsetMin;
                if (!MathUtils.VectorEquals(spawn.SpawnOffsetMin, spawn.SpawnOffsetMax)) {
                    // A single lerp factor is shared by all axes, so the offset lies on the line
                    // from Min to Max rather than inside a box. With Min (0,1,0), Max (0,3,0) and
                    // a factor of 0.5, the offset is (0,2,0).
                    var lerp = (float)rng.NextDouble();
                    offset = Vector3.Lerp(spawn.SpawnOffsetMin, spawn.SpawnOffsetMax, lerp);
                }
                position += offset;
            }
        }

        // Runs last, so it clamps the final position after any shell point or offset.
        if (spawn.ClampToTerrain) {
            position = ClampPositionToTerrain(position);
        }
        
        // Without the preserve flags, spawns use identity rotation, unit scale and no parent.
        // Parent is used only by prefabs, and scale is not passed to items.
        var rotation = spawn.PreserveRotation ? source.transform.rotation : Quaternion.identity;
        var scale = spawn.PreserveScale ? source.transform.localScale : Vector3.one;
        var parent = spawn.PreserveParent ? source.transform.parent : null;
     
        /* HANDLE SPAWNING INDIVIDUAL COMPONENTS */
        SpawnIndividualEntity(spawn, position, rotation, scale, spawnDelay, onEntitySpawned);
        SpawnIndividualItem(spawn, position, rotation, spawnDelay, onItemSpawned);
        SpawnIndividualPrefab(spawn, position, rotation, scale, parent, source, spawnShellCollider, onPrefabSpawned);
    }

    /// <summary>
    /// Clamp the given world position to the terrain surface, in case it is an abstraction like a physics collider.
    /// If terrain can't be found, return the position unmodified.
    /// </summary>
    /// <returns>Clamped position to terrain or the position unmodified if terrain wasn't found.</returns>
    private Vector3 ClampPositionToTerrain(Vector3 position) {
        // The ray starts 100 above the point and travels 200, so it covers 100 above and 100
        // below. For y=5 it runs from 105 down to -95 and hits only layer 3.
        var offsetY = position.AddY(100f);
        var ray = Physics.Raycast(offsetY, Vector3.down, out var hit, 200f, LayerMasks.Only(3));
        if (ray) {
            return hit.point;
        }
        return position;
    }
    
    /// <summary>
    /// Schedules queued spawn for the given entity.
    /// </summary>
    /// <remarks>The spawn uses the system manager's action queue to schedule the spawn at a configurable timeframe.<br/><br/>
    /// Some entities require a delay in order to ensure components are initialized properly.<br/><br/>
    /// An optional callback can be provided to orchestrate further processing of the entity post spawn.<br/><br/>
    /// Note that the action queue needs 1 frame to process an enqueued action even when enqueuing a spawn with no delay.</remarks>
    private void SpawnIndividualEntity(SpawnDescriptor spawn, Vector3 position, Quaternion rotation, Vector3 scale, int spawnDelay, Action<Entity> onEntitySpawned) {
        // Descriptors without an entity id skip this path, so one descriptor may spawn any mix of
        // entity, item and prefab.
        if (string.IsNullOrEmpty(spawn.EntityId)) {
            return;
        }
        // Position, rotation and scale are captured now, and the spawn runs after spawnDelay
        // through the delayed action queue. Pool overloads default that delay to 2.
        Systems.DelayedActions.Enqueue(() => {
            var entity = Systems.Entities.SpawnEntity(spawn.EntityId, position, rotation, scale, Scene);
            if (entity != null && spawn.RemoveRigidbody) {
                entity.gameObject.RemoveComponentsInChildren<Rigidbody>();
            }
            // The callback runs before segment sync and receives whatever SpawnEntity returned,
            // including null.
            onEntitySpawned?.Invoke(entity);
            Systems.Entities.SyncEntityWithSegmentState(entity);
        }, spawnDelay);
    }
    
    private void SpawnIndividualItem(SpawnDescriptor spawn, Vector3 position, Quaternion rotation, int spawnDelay, Action<Items.Item> onItemSpawned) {
        if (string.IsNullOrEmpty(spawn.ItemId)) {
            return;
        }

        // Deferred like entities, using the same captured position and rotation.
        Systems.DelayedActions.Enqueue(() => {
            var item = Systems.Items.SpawnItem(spawn.ItemId, position, rotation, Scene);
            var go = item?.Proxy;
            if (go != null) {
                if (spawn.CollidersToTriggers) {
                    // Passing true also converts colliders on inactive children.
                    var colliders = go.gameObject.GetComponentsInChildren<Collider>(true);
                    if (colliders != null) {
                        foreach (var collider in colliders) {
                            collider.isTrigger = true;
                        }
                    }
                }
                if (spawn.RemoveRigidbody) {
                    // Unlike the entity path, this sets a flag on the proxy instead of removing
                    // Rigidbody components.
                    go.AddRigidbody = false;
                }
                // Always assigned, so the descriptor's default of true applies unless it is turned
                // off.
                go.ShouldSparkle = spawn.ShouldItemSparkle;
            }
            onItemSpawned?.Invoke(item);
            Systems.Items.SyncItemWithSegmentState(item);
        }, spawnDelay);
    }

    private void SpawnIndividualPrefab(
        SpawnDescriptor spawn, 
        Vector3 position,
        Quaternion rotation, 
        Vector3 scale, 
        Transform parent,
        GameObject source,
        Collider spawnShellCollider,
        Action<GameObject> onPrefabSpawned) {

        /* HANDLE SPAWNING PREFAB */
        if (spawn.Prefab == null) {
            return;
        }

        // Prefabs are created immediately with no delay; SetActive makes the copy visible even if
        // the prefab asset is stored inactive.
        var prefab = UnityEngine.Object.Instantiate(spawn.Prefab);
        prefab.SetActive(true);
        
        prefab.transform.position = position;
        prefab.transform.rotation = rotation;
        prefab.transform.localScale = scale;
        // Unity keeps the world pose when parent is assigned, so the position, rotation and scale
        // just set are preserved and the local values are recomputed.
        prefab.transform.parent = parent;
        
        var particleSystem = prefab.GetComponent<ParticleSystem>();
        if (particleSystem != null) {
            // Each enabled fit is applied in this order: render bounds, collider bounds, then
            // spawn shell.
            if (spawn.FitParticlesToRenderBounds) {
                var renderBounds = source.GetEntireRenderBounds().Value;
                particleSystem.FitEmissionToBounds(renderBounds, prefab.transform.rotation, spawn.EmissionShapeLimit);
            }
            if (spawn.FitParticlesToColliderBounds) {
                var colliderBounds = source.GetEntireColliderBoundsIdentity().Value;
                particleSystem.FitEmissionToBounds(colliderBounds, Quaternion.identity, spawn.EmissionShapeLimit);
            }
            if (spawn.FitParticlesToSpawnShell && spawnShellCollider != null) {
                var colliderBounds = spawnShellCollider.GetIdentityBounds();
                // The unrotated collider box is moved to the collider's world centre and its
                // extents are scaled by lossyScale. Extents of (1,1,1) at scale (2,1,3) become
                // (2,1,3).
                colliderBounds.center = spawnShellCollider.bounds.center;
                colliderBounds.extents = Vector3.Scale(colliderBounds.extents, spawnShellCollider.transform.lossyScale);
                particleSystem.FitEmissionToBounds(colliderBounds, Quaternion.identity, spawn.EmissionShapeLimit);
            }
            /* SCALE PARTICLE ITEMS */
            var main = particleSystem.main;
            if(!MathUtils.IsOne(spawn.ParticleSizeModifier)) {
                // This replaces the start size multiplier rather than multiplying it, so a
                // modifier of 0.5 sets it to 0.5.
                main.startSizeMultiplier = spawn.ParticleSizeModifier;
            }
            if (!MathUtils.IsOne(spawn.MaxParticleCountModifier)) {
                // The count is scaled and then truncated: 1000 × 0.25 gives 250, and 7 × 0.5 gives
                // 3.
                main.maxParticles = (int)(main.maxParticles * spawn.MaxParticleCountModifier);
            }
        }
        // The callback receives the new instance after placement and particle fitting are done.
        onPrefabSpawned?.Invoke(prefab);
    }
}
