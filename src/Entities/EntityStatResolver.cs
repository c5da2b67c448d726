using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Utils;

namespace IXNOREN.Entities;

public static class DamageTypeExtensions {
    public static bool IsPhysicalDamage(this DamageType type) => type is 
        DamageType.Blunt or 
        DamageType.Strike or 
        DamageType.Slash or 
        DamageType.Chop;
}

/// <summary>
/// A class that can receive and process modifications to entity stats. <br/>
/// All spells and skills that intend to modify entity stats in some manner need to go through the resolver.<br/>
/// The sequence of events begins with an enqueue, followed by a process.<br/>
/// The processing phase involves a pipeline of stats and modifications to the final values.
/// </summary>
public sealed class EntityStatResolver {
    /// <summary>
    /// Double buffering lets modifications be enqueued into the front buffer while the back buffer
    /// is being processed.
    /// </summary>
    private ConcurrentBufferedQueue<StatModificationDescriptor> StatModificationQueue = new();
    
    public Scene Parent { get; }

    public EntityStatResolver(Scene parent) {
        Parent = parent;
    }

    public void EnqueueModification(StatModificationDescriptor modification) {
        StatModificationQueue.FrontBuffer.Enqueue(modification);
    }

    /// <summary>
    /// Process modifications in the queue from spells and skills that may modify the stats of the scene's entities.
    /// </summary>
    public void ProcessModifications() {
        // Swaps first, so modifications enqueued during processing wait for the next call.
        StatModificationQueue.SwapBuffers();
        if (StatModificationQueue.BackBuffer.Count == 0) {
            return;
        }
        // The order is group by target, then adjust for blocking, then apply, so that a blocked
        // hit is zeroed before it reaches the stats.
        var entityModificationsMap = CreateEntityModificationsMap();
        AdjustModifiersBasedOnEntities(entityModificationsMap);
        ApplyModifiersToTargets(entityModificationsMap);
    }

    private List<EntityModifications> CreateEntityModificationsMap() {
        var entityModificationsMap = new Dictionary<Guid, EntityModifications>();
        // Groups modifications per target in the order they arrived. That order is kept when they
        // are applied.
        while (StatModificationQueue.BackBuffer.TryDequeue(out var modification)) {
            EntityModifications entityModifications = null;
            if (!entityModificationsMap.TryGetValue(modification.TargetEntity, out entityModifications)) {
                entityModifications = new EntityModifications {
                    EntityGuid = modification.TargetEntity
                };
                entityModificationsMap[modification.TargetEntity] = entityModifications;
            }
            entityModifications.StatModifiers.Add(modification);
        }
        TrimModifications(entityModificationsMap);
        return entityModificationsMap.Values.ToList();
    }

    private void TrimModifications(Dictionary<Guid, EntityModifications> entityModificationsMap) {
        // Drops targets that are no longer tracked or have no stats, which discards their
        // modifications. It also stores the resolved entity for the later steps.
        entityModificationsMap.RemoveWhere((k, v) => {
            v.Entity = Parent.EntityTracker.Get(k);
            return v.Entity?.Stats == null;
        });
    }

    private void AdjustModifiersBasedOnEntities(List<EntityModifications> entityModificationsMap) {
        foreach (var map in entityModificationsMap) {
            foreach (var modifier in map.StatModifiers) {
                ProcessDamageModifiers(modifier, map.Entity);
            }
        }
    }

    private void ProcessDamageModifiers(StatModificationDescriptor descriptor, Entity target) {
        // Only health reductions can be blocked; heals and changes to other stats pass unchanged.
        if (descriptor.Stat != StatType.Health || descriptor.IsPositiveModification()) {
            return;
        }
        // A block needs all four conditions: the target is a character, it is blocking, it has a
        // shield equipped, and it faces the source.
        if (target is CharacterEntity characterEntity && characterEntity.Context.IsBlocking && characterEntity.Inventory.PaperDoll.GetEquippedShield() != null && characterEntity.IsFacing(descriptor.SourceEntity)) {
            // The blocked modifier is still applied, with zeroed values, and WasBlocked is set so
            // later handling can tell it was blocked.
            descriptor.ZeroOut();
            descriptor.WasBlocked = true;
        }
    }

    private void ApplyModifiersToTargets(List<EntityModifications> entityModificationsMap) {
        foreach (var map in entityModificationsMap) {
            foreach (var modifier in map.StatModifiers) {
                map.Entity.Stats.ApplyStatModifier(modifier);
            }
        }
    }

    private sealed class EntityModifications {
        public Entity Entity;
        public Guid EntityGuid;
        public List<StatModificationDescriptor> StatModifiers = new();
    }
}
