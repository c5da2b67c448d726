using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities;

public sealed class ChanceSpawnDescriptor : SpawnDescriptor {
    public float SpawnChance;
}

public sealed class ChanceSpawnPool {
    public List<ChanceSpawnDescriptor> Spawns = new();
    
    public int Count => Spawns?.Count ?? 0;

    /// <summary>
    /// A chance of 1 always passes, without drawing a random number, so float rounding cannot drop
    /// it. Any other chance passes when the draw is at or below it, so a chance of 0 or less fails
    /// except on an exact zero draw.
    /// </summary>
    public List<ChanceSpawnDescriptor> Select(System.Random rng) {
        var individualChances = new List<ChanceSpawnDescriptor>();
        if (Count == 0) {
            return individualChances;
        }
        
        foreach (var spawn in Spawns) {
            if (MathUtils.IsOne(spawn.SpawnChance)) {
                individualChances.Add(spawn);
            } else if (rng.NextFloat() <= spawn.SpawnChance) {
                individualChances.Add(spawn);
            }
        }
        
        return individualChances;
    }
}

public class SpawnDescriptor {
    /// <summary>
    /// ID of the entity to be spawned from the EntityDictionary.
    /// </summary>
    public string EntityId;

    /// <summary>
    /// ID of the item to be spawned from the ItemDictionary.
    /// </summary>
    public string ItemId;

    /// <summary>
    /// Prefab to be spawned.
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// Count range is inclusive at both ends. The spawn callers draw it with NextInclusiveRange.
    /// </summary>
    public int MinCount = 1;

    public int MaxCount = 1;

    public bool SpawnRandomWithinShell;
    
    /// <summary>
    /// Choose to use the bounds of a renderer's mesh as the position for spawning rather than the game object's pivot point.
    /// </summary>
    public bool UseRenderBoundsCenterAsPosition;

    /// <summary>
    /// Offset applied when not spawning inside a shell. Setting SpawnOffsetMax to zero disables the
    /// offset.
    /// </summary>
    public Vector3 SpawnOffsetMin;

    public Vector3 SpawnOffsetMax;
    
    /// <summary>
    /// Clamps the final spawn position to the terrain surface.
    /// This is useful when spawning on terrain with unpredictable vertex displacement,
    /// as colliders may not always be accurate enough to find the ground using physics raycasts.
    /// </summary>
    public bool ClampToTerrain;

    public bool PreserveParent = true;

    /// <summary>
    /// Whether to preserve the rotation of the prefab when spawning instead of spawning it with its Y facing upwards.
    /// </summary>
    public bool PreserveRotation;

    public bool PreserveScale;

    /// <summary>
    /// Whether to spawn the entity/prefab/item at the point of contact based on what triggered the spawning.
    /// Used, for example, when the particle system of the entity/prefab collides with something that triggers this spawn.
    /// </summary>
    public bool SpawnAtContact;

    public bool AlignToContact;

    public bool RemoveRigidbody;

    public bool CollidersToTriggers;

    public bool ShouldItemSparkle = true;

    /// <summary>
    /// If set to true, the SpawnManager will try to fit the particle system emission box to the spawn shell collider's bounds.
    /// </summary>
    public bool FitParticlesToSpawnShell;

    public bool FitParticlesToRenderBounds;

    public bool FitParticlesToColliderBounds;

    /// <summary>
    /// Limit the size of the particle emitter's emission shape.
    /// This is useful when you want to scale down large models (e.g. dragon) when applied to an entity intended to be small (e.g. slime).
    /// Null limit is ignored, meaning the emission bounds will be equal to the bounds calculated from combining all mesh renderers.
    /// </summary>
    public Vector3? EmissionShapeLimit;

    public float ParticleSizeModifier = 1f;

    public float MaxParticleCountModifier = 1f;

    private bool IsSpawningItem() => !string.IsNullOrEmpty(ItemId);

    private static List<string> AllEntityIds => EditorAddressableList.EntityIds;

    private static bool EntityIdsNotLoaded => AllEntityIds.Count == 0;

    private static List<string> AllItemIds => EditorAddressableList.ItemIds;

    private static bool ItemIdsNotLoaded => AllItemIds.Count == 0;
}

public sealed class WeightedSpawnDescriptor : SpawnDescriptor {
    /// <summary>
    /// Relative weight among the descriptors of one WeightedSpawnPool.
    /// </summary>
    public int SpawnWeight = 1;
}

public sealed class WeightedSpawnPool {
    public List<WeightedSpawnDescriptor> Spawns = new();

    private WeightedArray<WeightedSpawnDescriptor> WeightedSpawns;

    public int Count => Spawns?.Count ?? 0;

    /// <summary>
    /// Must be called after Spawns changes and before Select; the weighted array is built from
    /// Spawns at the time of this call.
    /// </summary>
    public void Prepare() {
        WeightedSpawns = new WeightedArray<WeightedSpawnDescriptor>(Spawns, s => s.SpawnWeight);
    }

    public WeightedSpawnDescriptor Select(System.Random rng) {
        return WeightedSpawns.GetRandomItem(rng);
    }
}
