using IXNOREN.Database;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Encapsulates the behavior that occurs when a player dies, e.g., ragdoll and hiding UI
    /// NOTE: Intended to be a gameobject child of the player, which will TOGGLE OFF when the player dies
    /// </summary>
    public sealed class PlayerDeathEffects : EntityBehaviour
    {
        /// <summary>
        /// Stays null when Setup fails, so every later call on it goes through the null-conditional
        /// operator.
        /// </summary>
        private RagdollDeathEffect RagdollDeathEffect;
        private DropInventoryDeathEffect DropInventoryEffect;

        protected override void Start()
        {
            base.Start();

            var player = Entity as PlayerEntity;
            if (player == null)
            {
                Logger.Warning("Player Death Effects on non-player entity.");
                return;
            }

            // A max wait of zero means Update marks the effect done on its first tick after Start.
            RagdollDeathEffect = new RagdollDeathEffect(player, 0f);
            if (!RagdollDeathEffect.Setup())
            {
                Logger.Warning($"Failed to setup {nameof(RagdollDeathEffect)} on player entity '{player.Id}'");
                RagdollDeathEffect = null; // null the effect to signify NOT VALID
            }

            DropInventoryEffect = new DropInventoryDeathEffect(player);
            if (!DropInventoryEffect.Setup())
            {
                Logger.Warning($"Failed to setup {nameof(DropInventoryDeathEffect)} on player entity '{player.Id}'");
                DropInventoryEffect = null; // null the effect to signify NOT VALID
            }
        }

        /// <summary>
        /// Ragdoll starts before the inventory drop; either effect is skipped if its Setup failed.
        /// </summary>
        public override void OnPlayerDeath()
        {
            base.OnPlayerDeath();

            RagdollDeathEffect?.Start();
            DropInventoryEffect?.Start();
        }

        /// <summary>
        /// Reverts run in the same order as on death, and only for effects that passed Setup.
        /// </summary>
        public override void OnPlayerRespawn()
        {
            base.OnPlayerRespawn();

            RagdollDeathEffect?.Revert(); // revert ragdoll, if it's set
            DropInventoryEffect?.Revert();
        }
    }
}
