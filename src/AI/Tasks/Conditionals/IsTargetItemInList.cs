/*
 * Matches nearby items against a configured list of item descriptor ids, ignoring case, and can
 * make the first match's proxy the AI target. OnAwake lower-cases the ids into a set once. Update
 * walks AIContext.NearbyItems in its stored order, so after a near-to-far sort the first match is
 * the nearest.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class IsTargetItemInList : IXNORENConditional
    {
        public SharedStringList TargetItemIds;
        public bool SetNearestItemAsTarget = true;
        
        private readonly HashSet<string> TargetItemIdsHash = new();

        public override void OnAwake()
        {
            base.OnAwake();
            if (TargetItemIds.Value != null)
            {
                for (var i = 0; i < TargetItemIds.Value.Count; ++i)
                {
                    TargetItemIdsHash.Add(TargetItemIds.Value[i].ToLower());
                }
            }
        }

        protected override TaskStatus Update()
        {
            var items = AIContext.NearbyItems;
            if (items.IsNullOrEmpty())
            {
                return TaskStatus.Failure;
            }

            for (var i = 0; i < items.Count; ++i)
            {
                // The list can hold either an item object or its proxy, so both components are
                // tried.
                var item = items[i].GetComponent<IXNOREN.Items.Item>() ?? items[i].GetComponent<IXNOREN.Items.ItemProxy>()?.Item;
                if (item != null && IsItemIdInTargetList(item.Descriptor.Id))
                {
                    if (SetNearestItemAsTarget)
                    {
                        // The target is always the proxy's GameObject, whichever component
                        // matched.
                        AIContext.TargetObject = item.Proxy.gameObject;
                    }
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
        
        private bool IsItemIdInTargetList(string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return false;
            }
            
            return TargetItemIdsHash.Contains(itemId.ToLower());
        }
    }
}
