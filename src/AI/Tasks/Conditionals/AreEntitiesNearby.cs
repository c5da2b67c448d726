/*
 * Finds tracked entities of one EntityType within a circle on the XZ plane around this task's
 * transform, and stores them in AIContext.NearbyEntities for later target-selection conditionals.
 * The spatial grid returns id and position tuples, which are optionally ordered nearest first.
 * They are then resolved through the global entity tracker and filtered by type, leaving out the
 * owning character.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    [TaskDescription("Checks if there are entities of a specific type nearby. Populates AIContext.NearbyEntities.")]
    public sealed class AreEntitiesNearby : IXNORENConditional
    {
        public EntityType EntityType = EntityType.Character;
        public float Distance = 10f;
        public bool SortNearToFar = true;
        
        protected override TaskStatus Update()
        {
            // Height is ignored: the query uses only x and z, so Distance is a horizontal radius.
            var withinRange = Scene.EntityTracker.SpatialGrid.OverlapCircle(transform.position.x, transform.position.z, Distance);
            if (withinRange.Count == 0)
            {
                // An empty query returns here, before AIContext.NearbyEntities is written.
                return TaskStatus.Failure;
            }

            if (SortNearToFar && withinRange.Count > 1)
            {
                // sort the enumerable with the closest first:
                withinRange.Sort((a, b) =>
                {
                    // Squared distances give the same order as real distances without a square
                    // root.
                    var distA = MathUtils.DistanceSq(a.x, a.z, transform.position.x, transform.position.z);
                    var distB = MathUtils.DistanceSq(b.x, b.z, transform.position.x, transform.position.z);
                    return distA.CompareTo(distB);
                });
            }
            
            var nearbyEntities = ExtractEntitiesOfType(withinRange);
            if (nearbyEntities.Count > 0)
            {
                AIContext.NearbyEntities = nearbyEntities;
                return TaskStatus.Success;
            }

            // Clearing the list when every hit was filtered out stops later tasks from reading an
            // older result.
            AIContext.NearbyEntities = null;
            return TaskStatus.Failure;
        }
        
        [NotNull]
        private List<Entity> ExtractEntitiesOfType([NotNull] List<(Guid id, float x, float z)> nearbyEntities)
        {
            var results = new List<Entity>(nearbyEntities.Count);
            for (var i = 0; i < nearbyEntities.Count; ++i)
            {
                // Exclude this entity
                if (Character != null && nearbyEntities[i].id == Character.InstanceGuid)
                {
                    continue;
                }
                
                // Ids the global tracker no longer resolves are skipped.
                var entity = Systems.Entities.GlobalEntityTracker.Get(nearbyEntities[i].id);
                if (entity == null)
                {
                    continue;
                }
                
                if (entity.EntityType == EntityType)
                {
                    results.Add(entity);
                }
            }
            return results;
        }
    }
}
