/*
 * One-shot form of the felled-tree push. On a spawn that is not the first, it applies the same
 * impulse high on the collider bounds, along xnz of the up vector or away from the player. It then
 * removes this component, whatever the spawn kind.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class ForceTreeFall : EntityBehaviour
    {
        private float Force = 15f;

        public override void OnEntitySpawned(bool firstSpawn)
        {
            base.OnEntitySpawned(firstSpawn);
            if (!firstSpawn)
            {
                Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
                Bounds? colliderBounds = gameObject.GetEntireColliderBounds();
                if (rigidbody != null && colliderBounds != null)
                {
                    Vector3 direction = transform.up.xnz();
                    if (MathUtils.IsZero(direction.x) && MathUtils.IsZero(direction.z))
                    {
                        direction = (transform.position - Systems.PlayerData.PlayerGo.transform.position).xnz();
                    }
                    direction.Normalize();

                    Vector3 atPoint = colliderBounds.Value.center.AddY(colliderBounds.Value.extents.y * 0.9f);
                    rigidbody.AddForceAtPosition(direction * Force, atPoint, ForceMode.Impulse);
                }
            }
            // Runs on first spawns too, so the component never outlives its first spawn callback.
            Destroy(this);
        }
    }
}
