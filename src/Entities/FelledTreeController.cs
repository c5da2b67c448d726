/*
 * Knocks a tree entity over when it is spawned again after its first spawn, and leaves its canopy
 * behind as a falling, short-lived mesh when the entity is destroyed. The push is a single impulse
 * applied high on the combined collider bounds, so it is off-centre and also turns the body. The
 * canopy is cut loose from the hierarchy before the entity goes away.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.General.Behaviors;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class FelledTreeController : EntityBehaviour
    {
        /// <summary>
        /// Impulse magnitude, applied once with ForceMode.Impulse.
        /// </summary>
        private const float Force = 15f;
        public GameObject Canopy;

        public override void OnEntitySpawned(bool firstSpawn)
        {
            base.OnEntitySpawned(firstSpawn);
            if (!firstSpawn)
            {
                Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
                Bounds? colliderBounds = gameObject.GetEntireColliderBounds();
                if (rigidbody != null && colliderBounds != null)
                {
                    // Push along xnz of the tree's up vector; when that has near-zero x and z,
                    // push away from the player instead.
                    Vector3 direction = transform.up.xnz();
                    if (MathUtils.IsZero(direction.x) && MathUtils.IsZero(direction.z))
                    {
                        direction = (transform.position - Systems.PlayerData.PlayerGo.transform.position).xnz();
                    }
                    direction.Normalize();

                    // The point sits 90% of the half-height above the bounds centre; for example,
                    // centre y 5 and extents y 4 give y 8.6.
                    Vector3 atPoint = colliderBounds.Value.center.AddY(colliderBounds.Value.extents.y * 0.9f);
                    rigidbody.AddForceAtPosition(direction * Force, atPoint, ForceMode.Impulse);
                }
            }
        }

        public override void OnEntityDestroyed()
        {
            base.OnEntityDestroyed();
            if (Canopy != null)
            {
                // Unparented first so the canopy is not removed along with the entity. It keeps
                // only its mesh components and gets a TimeToLive of 2 and a fake gravity.
                Canopy.transform.parent = null;
                Canopy.gameObject.RemoveAllComponentsExcept(true, typeof(MeshRenderer), typeof(MeshFilter));
                Canopy.gameObject.AddComponent<DestroyAfterTime>().TimeToLive = 2f;
                Canopy.gameObject.AddComponent<FakeGravity>().Velocity = 10f;
            }
        }

        #region Odin
        /// <summary>
        /// Editor entity id list; EntityIdsNotLoaded is true while it is empty.
        /// </summary>
        private static List<string> AllEntityIds => EditorAddressableList.EntityIds;
        private static bool EntityIdsNotLoaded => AllEntityIds.Count == 0;
        #endregion Odin
    }
}
