/*
 * Picks a combat target for target lock. It sphere-casts along the player camera's view and
 * returns the nearest non-player character, or null when nothing qualifies. The break distance
 * used by the game-mode sub-controller is also defined here.
 */
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Input
{
    public sealed class PlayerTargetLock
    {
        /// <summary>
        /// Reach of the acquisition cast; it is smaller than the break distance so a fresh lock
        /// doesn't drop at once.
        /// </summary>
        public const float TargetLockDistance = 10f;
        public const float TargetLockBreakDistance = 15f;

        public static CharacterEntity FindTarget()
        {
            // checking for target lock
            var cameraPosition = GameManager.Instance.PlayerData.PlayerCameraGo.transform.position;
            var cameraForward = GameManager.Instance.PlayerData.PlayerCameraGo.transform.forward;
            // A radius 5 sphere from the camera along its forward, up to 10 units, against every
            // layer.
            var hits = PhysicsUtils.SphereCastAllOrdered(cameraPosition, cameraForward, 5, TargetLockDistance, LayerMasks.All);
            if (hits.Count > 0)
            {
                CharacterEntity closestEntity = null;
                var distance = float.MaxValue;
                // All hits are scanned even though they are ordered, because the choice uses the
                // distance from the camera to the entity's transform rather than the hit distance.
                // Several colliders of one entity only compare that same distance.
                foreach (var hit in hits)
                {
                    var entity = hit.collider.gameObject.GetComponentInParent<CharacterEntity>();
                    // Colliders without a CharacterEntity in their parents, and the player itself,
                    // are skipped.
                    if (entity == null) continue;
                    if (entity.IsPlayer) continue;

                    var entityDistance = Vector3.Distance(entity.transform.position, cameraPosition);
                    if (entityDistance < distance)
                    {
                        distance = entityDistance;
                        closestEntity = entity;
                    }
                }

                return closestEntity;
            }
            return null;
        }
    }
}
