using System;
using IXNOREN.Utils;
using UnityEngine;
using IXNOREN.Items;
using IXNOREN.Entities.State.Character;
using IXNOREN.UI;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Represents a place where an item can strike an entity.
    /// </summary>
    public class EntityHitBox : EntityBehaviour
    {
        /// <summary>
        /// Collider that represents the area of hit (typically a trigger collider)
        /// </summary>
        private Collider Collider { get; set; }

        /// <summary>
        /// Used to determine the surface type impact particle effect that will occur on a successful hit.
        /// NOTE:  If none is set, uses the Entity's default DEFAULT EnemySurfaceOverride (like HP or armor)
        /// </summary>
        public SurfaceMaterial SurfaceOverride; // Why?:  Player damage should be blood, and shields could be a form of armor

        /// <summary>
        /// Used to determine the surface hardness impact particle effect that will occur on a successful hit.
        /// NOTE:  If none is set, uses the Entity's default DEFAULT EnemySurfaceOverride (like HP or armor)
        /// </summary>
        public SurfaceHardness HardnessOverride; // Why?:  Player damage should be blood, and shields could be a form of armor

        public bool IsWeapon;

        #region Success Path

        /// <summary>
        /// Called when the collider 'collides' with a weapon item.
        /// </summary>
        public void OnWeaponHit(WeaponItem weapon, Vector3 point, Vector3 normal)
        {
            // Self-hits are rejected by comparing the weapon owner with this hit box's entity.
            if (weapon == null || weapon.EntityOwnerGuid == EntityGuid || Entity == null)
            {
                return; // no valid hit, we should never hit out OWN stuff...
            }

            // A trigger hit has no contact normal, so one pointing from the point toward the
            // player is built instead.
            if (MathUtils.IsZero(normal))
            {
                // If weapon hit a trigger and has no normal, then produce one toward the player
                normal = (Systems.PlayerData.PlayerGo.transform.position - point).normalized;
            }

            // The struck callback runs before damage is queued, so health has not yet changed
            // during it.
            Entity.OnEntityStruck(weapon.EntityOwner, weapon, point, normal, this);

            // Queue a damage stat modification (rather than caching on Entity in the case of a DOT, for example)
            Scene.EntityStats.EnqueueModification(new StatModificationDescriptor()
            {
                Stat = StatType.Health,
                DamageType = weapon.DamageType,
                Amount = -weapon.Damage, // damage given (if weapon has a damage value)
                SourceEntity = weapon.EntityOwnerGuid,
                SourceItem = weapon.InstanceGuid,
                TargetEntity = EntityGuid,
                HitBox = this,
                Point = point,
                Normal = normal
            });

            // The weapon is known to be non-null here, so the Empty fallbacks never apply.
            Systems.Entities.Events.TriggerEntityStruckEvent(EntityGuid, weapon?.EntityOwnerGuid ?? Guid.Empty, weapon?.InstanceGuid ?? Guid.Empty, point, normal, this);
        }

        #endregion
    }
}
