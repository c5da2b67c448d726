/*
 * Covers spawning and lookup of entities, health changes resolved by the scene's stat resolver,
 * the entity dictionary's id rules, and the two spawn pools. Each test registers its content
 * before the scene starts. Damage defenses are set on the registered prefab's stats through a
 * private field before any spawn, and the damage test's results show the spawned crate applying
 * them. All queued modifications resolve in a single frame and are observed through the health
 * event in queue order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IXNOREN.Entities;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Spawning entities, the rules of damage through the scene's stat resolver (death is the shipped
    /// content's death job), the entity dictionary and the spawn pools' picks.
    /// </summary>
    public sealed class EntityTests : EngineTest
    {
        [Fact]
        public void SpawnEntityPlacesTheEntityTracksItAndRaisesTheSpawnEventAndAnUnknownIdSpawnsNothing()
        {
            AddEntity<Entity>("Crate", 50);
            Scene scene = StartInScene();
            var spawned = new List<(Entity, string, bool)>();
            Game.Entities.Events.EntitySpawnedEvent += (entity, sceneId, wasLoaded) => spawned.Add((entity, sceneId, wasLoaded));

            // The lowercase id still finds Crate: ids match without regard to case.
            Entity crate = Game.Entities.SpawnEntity("crate", new Vector3(3f, 0f, 5f), Quaternion.identity, Vector3.one);

            Assert.Equal("Crate", crate.Id);
            Assert.Equal(new Vector3(3f, 0f, 5f), crate.transform.position);
            Assert.NotEqual(Guid.Empty, crate.InstanceGuid);
            // wasLoaded is false for a fresh spawn.
            Assert.Equal((crate, SceneId, false), Assert.Single(spawned));
            Assert.Same(crate, scene.EntityTracker.Get(crate.InstanceGuid));
            Assert.Same(crate, Game.Entities.GetEntity(crate.InstanceGuid));

            // An unknown id returns null, logs an error and raises no spawn event.
            Assert.Null(Game.Entities.SpawnEntity("Nothing"));

            Assert.Contains("Error: Failed to spawn entity 'Nothing', not found.", Log.Messages);
            Assert.Single(spawned);
        }

        [Fact]
        public void HealthClampsToCapacityTakesPercentOfBaseAndDefensesWithOrWithoutATrackedSource()
        {
            var stats = AddEntity<Entity>("Crate", 50).GetComponent<EntityStats>();
            // DamageDefense is non-public and reached by reflection. Fire is set to half damage
            // and fall damage to none.
            var defenses = (Dictionary<DamageType, DamageAndDefense>)typeof(EntityStats).GetField("DamageDefense", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stats);
            defenses[DamageType.Fire] = new DamageAndDefense { DamageType = DamageType.Fire, DamageMultiplier = 0.5f };
            defenses[DamageType.Fall] = new DamageAndDefense { DamageType = DamageType.Fall, DamageMultiplier = 0f };
            AddEntity<Entity>("Anvil", 0);
            Scene scene = StartInScene();
            Entity crate = Spawn("Crate");
            Entity rock = Spawn("Anvil", 1f);
            var healthEvents = new List<(Guid, float)>();
            Game.Entities.Events.EntityHealthModifiedEvent += (guid, amount, modifier) => healthEvents.Add((guid, amount));

            // The modifications are queued in this order and all resolve in the one frame below;
            // the expected event list follows the same order.
            foreach (var modification in new[]
            {
                new StatModificationDescriptor(StatType.Health, 100f, crate.InstanceGuid, rock.InstanceGuid),
                new StatModificationDescriptor(StatType.Health, -20f, crate.InstanceGuid),
                new StatModificationDescriptor { Stat = StatType.Health, AmountPercentBase = -0.1f, TargetEntity = crate.InstanceGuid, SourceEntity = rock.InstanceGuid },
                new StatModificationDescriptor(StatType.Health, -20f, crate.InstanceGuid, rock.InstanceGuid) { DamageType = DamageType.Fire },
                new StatModificationDescriptor(StatType.Health, -20f, crate.InstanceGuid, rock.InstanceGuid) { DamageType = DamageType.Fall },
                new StatModificationDescriptor(StatType.Health, -20f, rock.InstanceGuid, crate.InstanceGuid),
            })
            {
                scene.EntityStats.EnqueueModification(modification);
            }
            EngineLoop.RunFrame();

            // Full health stays full, a hit with no source takes its 20, a hit the entity is immune
            // to changes nothing, 10% of 50 takes 5, fire at half takes 10; the rock has no health
            // at all.
            Assert.Equal(15f, crate.Stats.GetStatValue(StatType.Health).Current);
            // Trace: 50 stays 50, then 30, 25, 15 and 15. The heal and the fall hit still raise
            // events with an amount of 0, while the hit on the rock raises none.
            Assert.Equal(new List<(Guid, float)> { (crate.InstanceGuid, 0f), (crate.InstanceGuid, -20f), (crate.InstanceGuid, -5f), (crate.InstanceGuid, -10f), (crate.InstanceGuid, 0f) }, healthEvents);
        }

        [Fact]
        public void TheEntityDictionaryRejectsPrefabsWithoutEntityOrIdAndKeepsTheFirstOfADuplicateId()
        {
            // A prefab with no Entity and one with an Entity but no id are both rejected with an
            // error.
            AddPrefab("Blank", "Entities_General");
            AddPrefab("NoId", "Entities_General").AddComponent<Entity>();
            AddEntity<Entity>("Crate", 50);
            // CRATE collides with Crate once lowercased; the first one, with 50 health, is kept.
            AddEntity<Entity>("CRATE", 70);
            StartInScene();

            List<string> ids = Game.Entities.EntityDictionary.GetAllIds();
            Assert.Single(ids, "crate");
            Assert.DoesNotContain("noid", ids);
            // The mixed-case id finds the kept 50-health Crate.
            Assert.Equal(50f, Spawn("CrAtE").Stats.HealthBase);
            Assert.Contains("Error: EntityDictionary.AssignMappinFromResource resource labeled as entity missing Entity component.", Log.Messages);
            Assert.Contains("Error: EntityDictionary.AssignMappinFromResource resource labeled as entity missing ID.", Log.Messages);
            Assert.Contains("Error: Duplicate key 'crate' specified in Entity Dictionary.", Log.Messages);
        }

        [Fact]
        public void SpawnPoolsPickByWeightAndChance()
        {
            var weighted = new WeightedSpawnPool();
            // A weight of 0 is never picked; over 200 picks both Often and Rarely appear.
            weighted.Spawns.Add(new WeightedSpawnDescriptor { EntityId = "Never", SpawnWeight = 0 });
            weighted.Spawns.Add(new WeightedSpawnDescriptor { EntityId = "Often", SpawnWeight = 3 });
            weighted.Spawns.Add(new WeightedSpawnDescriptor { EntityId = "Rarely", SpawnWeight = 1 });
            // Prepare is called after all the weights are added and before any Select.
            weighted.Prepare();
            var chance = new ChanceSpawnPool();
            chance.Spawns.Add(new ChanceSpawnDescriptor { EntityId = "Always", SpawnChance = 1f });
            // A chance of 1 always passes and a negative chance never does, so each Select returns
            // exactly one descriptor.
            chance.Spawns.Add(new ChanceSpawnDescriptor { EntityId = "Never", SpawnChance = -1f });
            // The fixed seed makes the 200 picks the same on every run.
            var rng = new System.Random(7);
            var picks = new HashSet<string>();

            for (int i = 0; i < 200; i++)
            {
                picks.Add(weighted.Select(rng).EntityId);
                Assert.Equal("Always", Assert.Single(chance.Select(rng)).EntityId);
            }

            Assert.Equal(new HashSet<string> { "Often", "Rarely" }, picks);
        }
    }
}
