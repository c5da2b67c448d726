/*
 * Collects the GameObjects of items lying within a horizontal radius, in the same way as the
 * entity search. The item tracker's spatial grid returns ids with XZ positions, which are
 * optionally sorted nearest first and then resolved to their scene proxies. The resulting list is
 * published as AIContext.NearbyItems for item-matching conditionals.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class AreItemsNearby : IXNORENConditional
    {
        public SharedGameObjectList NearbyItems;

        public float Distance = 10f;
        public bool SortNearToFar = true;

        protected override TaskStatus Update()
        {
            var withinRange = Scene.ItemTracker.SpatialGrid.OverlapCircle(transform.position.x, transform.position.z, Distance);
            if (withinRange.Count == 0)
            {
                return TaskStatus.Failure;
            }

            if (SortNearToFar && withinRange.Count > 1)
            {
                // sort the enumerable with the closest first:
                withinRange.Sort((a, b) =>
                {
                    // Compared as squared XZ distances from this transform; with the closest
                    // first, a later task that picks the first match picks the nearest.
                    var distA = MathUtils.DistanceSq(a.x, a.z, transform.position.x, transform.position.z);
                    var distB = MathUtils.DistanceSq(b.x, b.z, transform.position.x, transform.position.z);
                    return distA.CompareTo(distB);
                });
            }
            
            var nearbyItems = new List<GameObject>(withinRange.Count);
            foreach (var item in withinRange)
            {
                // Items without a proxy have no GameObject to target and are dropped, so the list
                // can be shorter than the query result.
                var proxy = Scene.ItemTracker.Get(item.id)?.Proxy;
                if (proxy != null)
                {
                    nearbyItems.Add(proxy.gameObject);
                }
            }
            
            if (nearbyItems.Count > 0)
            {
                AIContext.NearbyItems = nearbyItems;
                return TaskStatus.Success;
            }

            AIContext.NearbyItems = null;
            return TaskStatus.Failure;
        }
    }
}
