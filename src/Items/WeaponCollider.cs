/*
 * Reports weapon hits on entity hit boxes from both physics collisions and trigger contacts. Each
 * entity is reported at most once per enable of this component. Start resolves the owning Entity
 * from EntityId, so EntityId must be set before Start; with no owner found, no hits are reported.
 * Enter and exit events run through the same checks, so the RecentHits set is what prevents a
 * second report for the same entity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    public class WeaponCollider : EquipmentComponentBase
    {
        /// <summary>
        /// Resolved once in Start; it supplies the owner position for collision hit directions.
        /// </summary>
        private Entity Owner;
        private Collider Collider;
        /// <summary>
        /// Guids of entities already hit. It is cleared in OnEnable, so each disable and enable
        /// cycle starts a fresh set of hits.
        /// </summary>
        private HashSet<Guid> RecentHits = new HashSet<Guid>();
        
        private void Start()
        {
            Owner = Scene.EntityTracker.Get(EntityId);
            Collider = gameObject.GetComponent<Collider>();
        }

        private void OnEnable()
        {
            RecentHits.Clear();
        }
        
        private void OnCollisionEnter(Collision collision)
        {
            ProcessCollisionEvent(collision);
        }

        private void OnCollisionExit(Collision collision)
        {
            ProcessCollisionEvent(collision);
        }

        private void ProcessCollisionEvent(Collision collision)
        {
            // exit conditions
            if (!gameObject.activeSelf || Owner == null) return;
            // Only objects that carry an EntityHitBox directly count; the check does not search
            // parent objects.
            EntityHitBox hitBox = collision.gameObject.GetComponent<EntityHitBox>();
            if (hitBox == null) return;
            // Keyed by the hit box's entity guid, so several hit boxes on one entity yield a
            // single report.
            if (RecentHits.Contains(hitBox.EntityGuid)) return;

            // update log
            RecentHits.Add(hitBox.EntityGuid);
            
            // inform
            ContactPoint point = PhysicsUtils.GetNearestContactPoint(transform.position, collision);
            // Direction runs from the contact point toward the owner, using the weapon's y in
            // place of the owner's. For example, owner at (0, 0, 0), weapon y = 1 and contact at
            // (2, 1, 0) give (-2, 0, 0), which normalizes to (-1, 0, 0).
            Vector3 direction = (new Vector3(Owner.transform.position.x, transform.position.y, Owner.transform.position.z) - point.point).normalized;
            // Item as WeaponItem yields null when the item is not a WeaponItem, and the hit is
            // still reported.
            hitBox.OnWeaponHit(Item as WeaponItem, point.point, direction);
        }

        private void OnTriggerEnter(Collider other)
        {
            ProcessTriggerEvent(other);
        }

        private void OnTriggerExit(Collider other)
        {
            ProcessTriggerEvent(other);
        }

        private void ProcessTriggerEvent(Collider other)
        {
            // exit conditions
            if (!gameObject.activeSelf || Owner == null) return;
            
            // cache
            EntityHitBox hitBox = other.gameObject.GetComponent<EntityHitBox>();
            // As with collisions, a missing hit box or an entity already hit ends processing.
            if (hitBox == null) return;
            if (RecentHits.Contains(hitBox.EntityGuid)) return;

            // update log
            RecentHits.Add(hitBox.EntityGuid);
            
            // inform
            PhysicsUtils.GetTriggerCollisionInfo(Collider, other, out Vector3 hitPoint, out Vector3 hitDirection);
            // Trigger contacts carry no contact points, so the point and direction are derived
            // from this collider and the other one.
            hitBox.OnWeaponHit(Item as WeaponItem, hitPoint, hitDirection);
        }
    }
}
