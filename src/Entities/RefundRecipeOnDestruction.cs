/*
 * When a built entity is destroyed, scatters the items of its build recipe around it. The recipe
 * comes from the shared buildable descriptor keyed by the BuildableReference's entity id. Each
 * input is spawned Count times through the delayed action queue, at random points inside the
 * render bounds.
 */
using System;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Build;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class RefundRecipeOnDestruction : EntityBehaviour
    {
        public override void OnEntityDestroyed()
        {
            BuildableReference buildable = GetComponent<BuildableReference>();
            if (buildable == null)
            {
                return;
            }
            BuildableDescriptor descriptor = Systems.Build.BuildableDescriptors.GetSharedDescriptor(buildable.Entity.Id);
            if (descriptor?.Recipe == null)
            {
                return;
            }
            Bounds? entireRenderBounds = gameObject.GetEntireRenderBounds();
            
            foreach (RecipeInputItem inputItem in descriptor.Recipe.ItemInput)
            {
                // One spawn per unit; for example, inputs of 3 and 2 give five delayed spawns.
                for (int i = 0; i < inputItem.Count; ++i)
                {
                    SpawnItem(entireRenderBounds, inputItem.ItemId);
                }
            }
        }

        private void SpawnItem(Bounds? bounds, string itemId)
        {
            Vector3 spawnPoint = transform.position;
            if (bounds != null)
            {
                // The point is picked now and captured by the lambda; without render bounds the
                // entity's position is used.
                spawnPoint = MathUtils.RandomPointInBox(Systems.Random, bounds.Value.center, bounds.Value.extents, transform.rotation);
            }
            Systems.DelayedActions.Enqueue(() => Systems.Items.SpawnItem(itemId, spawnPoint, Quaternion.identity, Scene), 2);
        }
    }
}
