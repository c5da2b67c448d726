/*
 * Matches nearby entities against a configured list of entity ids, ignoring case, and can set the
 * first match in AIContext.NearbyEntities as the target. OnAwake lower-cases the ids into a hash
 * set once. Each lookup is then a set check, and later edits to the shared list are not picked up.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class IsTargetEntityInList : IXNORENConditional
    {
        public SharedStringList TargetEntityIds;
        public bool SetNearestEntityAsTarget = true;
        
        private readonly HashSet<string> TargetEntityIdsHash = new();

        public override void OnAwake()
        {
            base.OnAwake();
            if (TargetEntityIds.Value != null)
            {
                for (var i = 0; i < TargetEntityIds.Value.Count; ++i)
                {
                    TargetEntityIdsHash.Add(TargetEntityIds.Value[i].ToLower());
                }
            }
        }

        protected override TaskStatus Update()
        {
            var entities = AIContext.NearbyEntities;
            if (entities.IsNullOrEmpty())
            {
                return TaskStatus.Failure;
            }

            for (var i = 0; i < entities.Count; ++i)
            {
                var entity = entities[i].gameObject.GetComponent<Entity>();
                // Objects without an Entity component give a null id, which the lookup rejects.
                if (IsEntityIdInTargetList(entity?.Id))
                {
                    if (SetNearestEntityAsTarget)
                    {
                        AIContext.TargetObject = entity.gameObject;
                    }
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
        
        private bool IsEntityIdInTargetList(string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return false;
            }
            
            // Both sides are lower-cased, so "ABC" in the list matches an entity id "abc".
            return TargetEntityIdsHash.Contains(entityId.ToLower());
        }
    }
}
