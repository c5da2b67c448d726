using IXNOREN.General.Behaviors;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Interface to character the player controls, and the primary character in the game.
    /// </summary>
    public sealed class PlayerEntity : HumanoidEntity
    {
        /// <summary>
        /// Every strike shakes the camera once, after the base handling runs.
        /// </summary>
        public override void OnEntityStruck(Entity entity, WeaponItem weapon, Vector3 point, Vector3 normal, EntityHitBox hitbox)
        {
            base.OnEntityStruck(entity, weapon, point, normal, hitbox);

            // Apply a single shake to the player's camera. Duration and influence is serialized on the Shake class.
            Shake.Apply(Systems.PlayerData.PlayerCameraGo, new Shake.ShakeDescriptor
            {
                Strength = 0.35f
            });
        }

        public void OnPlayerRespawn()
        {
            // Resets the time of death before the behaviours are told about the respawn.
            TimeOfDeath = 0f;

            foreach (EntityBehaviour behaviour in AllEntityBehaviours)
            {
                behaviour.OnPlayerRespawn();
            }
        }
    }
}
