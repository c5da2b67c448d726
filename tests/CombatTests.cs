/*
 * Checks combat rules in a small hand-built scene rather than the shipped one. Characters and a
 * rock are registered, the scene is started, and they are spawned at fixed points. Damage comes
 * from queuing a health modification on the scene's stat resolver and running one frame. Handlers
 * on the health and combat-ended events are attached before the hits, so the lists they fill show
 * each hit's blocked flag and each combat's end reason in order. The last test only enumerates the
 * DamageType enum and needs no scene.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Combat;
using IXNOREN.Entities;
using IXNOREN.Items;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The rules under the melee job: blocking with the back to the source, and the combats that
    /// hits between characters start and deaths, destruction and unloading end.
    /// </summary>
    public sealed class CombatTests : EngineTest
    {
        /// <summary>
        /// Queues the change with the target and source guids and runs exactly one frame, so the
        /// result can be asserted right after the call. A negative amount is damage.
        /// </summary>
        private void Hit(Entity target, Entity source, float amount)
        {
            Game.Scenes.Main.EntityStats.EnqueueModification(new StatModificationDescriptor(StatType.Health, amount, target.InstanceGuid, source.InstanceGuid));
            EngineLoop.RunFrame();
        }

        [Fact]
        public void ABlockingCharacterWithItsBackToTheSourceTakesTheHit()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddCharacter<CharacterEntity>("Raider");
            AddItem<ShieldItem>("Shield", 1, PaperDollSlotType.HeldLeft);
            Scene scene = StartInScene();
            var guard = (CharacterEntity)Spawn("Guard", 10f, 10f);
            Entity raider = Spawn("Raider", 10f, 12f);
            guard.Inventory.PaperDoll.Equip(Game.Items.SpawnItem("Shield", guard.InstanceGuid, scene));
            guard.Context.IsBlocking = true;
            // A yaw of 180 turns the guard to face -z, away from the raider, which stands 2 units
            // further along +z.
            guard.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var blocked = new List<bool>();
            Game.Entities.Events.EntityHealthModifiedEvent += (guid, amount, modifier) => blocked.Add(modifier.WasBlocked);

            Hit(guard, raider, -30f);

            // The shield only helps facing the source (the shipped content's melee job shows that).
            Assert.Equal(70f, guard.Stats.GetStatValue(StatType.Health).Current);
            // One hit is recorded and it is not blocked, so the full 30 came off 100.
            Assert.Equal(new List<bool> { false }, blocked);
        }

        [Fact]
        public void OnlyAHitFromAnotherCharacterStartsACombatAndTheTargetsDeathEndsIt()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddCharacter<CharacterEntity>("Raider");
            AddEntity<Entity>("Rock", 0);
            StartInScene();
            Entity guard = Spawn("Guard", 10f, 10f);
            Entity raider = Spawn("Raider", 10f, 12f);
            Entity rock = Spawn("Rock", 12f, 10f);
            var ended = new List<CombatEndReason>();
            Game.Combat.Events.CombatEndedEvent += (combat, a, b, initiator, reason) => ended.Add(reason);

            // A self hit and a hit from the rock, which is not a character, each take 10 but start
            // no combat: 100 to 80.
            Hit(guard, guard, -10f);
            Hit(guard, rock, -10f);

            Assert.Equal(80f, guard.Stats.GetStatValue(StatType.Health).Current);
            Assert.False(Game.Combat.Tracker.IsEntityInCombat(guard.InstanceGuid));

            Hit(guard, raider, -30f);

            TrackedCombat combat = Game.Combat.Tracker.GetCombatBetween(guard.InstanceGuid, raider.InstanceGuid);
            Assert.NotNull(combat);
            // The source of the first hit between the two characters is recorded as the initiator.
            Assert.Equal(raider.InstanceGuid, combat.Initiator);
            Assert.True(Game.Combat.Tracker.IsEntityInCombat(raider.InstanceGuid));

            // The guard is at 50 after the 30 hit; 80 more takes it past 0, and the death ends the
            // one combat.
            Hit(guard, raider, -80f);

            // Repeated hits from the same attacker keep one combat; the death ends it.
            Assert.Equal(new List<CombatEndReason> { CombatEndReason.Died }, ended);
            Assert.False(Game.Combat.Tracker.IsEntityInCombat(guard.InstanceGuid));
            Assert.False(Game.Combat.Tracker.IsEntityInCombat(raider.InstanceGuid));
        }

        [Fact]
        public void DestroyingOrUnloadingACharacterEndsItsCombats()
        {
            AddCharacter<CharacterEntity>("Guard");
            AddCharacter<CharacterEntity>("Raider");
            Scene scene = StartInScene();
            Entity guard = Spawn("Guard", 10f, 10f);
            Entity raider = Spawn("Raider", 10f, 12f);
            Entity scout = Spawn("Raider", 10f, 14f);
            var ended = new List<CombatEndReason>();
            Game.Combat.Events.CombatEndedEvent += (combat, a, b, initiator, reason) => ended.Add(reason);
            // Two separate combats start, one with each raider.
            Hit(guard, raider, -10f);
            Hit(guard, scout, -10f);

            // Destroy runs before unload, so the reasons arrive in that order: Destroyed, then
            // Unloaded.
            Assert.True(Game.Entities.DestroyEntity(raider.InstanceGuid, scene));
            Game.Entities.UnloadEntity(scout);

            Assert.Equal(new List<CombatEndReason> { CombatEndReason.Destroyed, CombatEndReason.Unloaded }, ended);
            Assert.False(Game.Combat.Tracker.IsEntityInCombat(guard.InstanceGuid));
        }

        [Fact]
        public void BluntStrikeSlashAndChopAreThePhysicalDamageTypes()
        {
            var physical = new List<DamageType>();
            foreach (DamageType type in Enum.GetValues(typeof(DamageType)))
            {
                if (type.IsPhysicalDamage())
                {
                    physical.Add(type);
                }
            }

            // Enum.GetValues returns the values in ascending numeric order, so Chop listed before
            // Strike is part of what this checks.
            Assert.Equal(new List<DamageType> { DamageType.Blunt, DamageType.Slash, DamageType.Chop, DamageType.Strike }, physical);
        }
    }
}
