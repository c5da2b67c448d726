using System;
using System.Collections.Generic;
using IXNOREN.Entities;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Spawning entities, and damage and death through the scene's stat resolver.
    /// </summary>
    public sealed class EntityTests : EntityWorldTest
    {
        [Fact]
        public void SpawnEntityPlacesTheEntityTracksItAndRaisesTheSpawnEvent()
        {
            AddEntity<Entity>("Crate", 50);
            Scene scene = StartInScene();
            var spawned = new List<(Entity, string, bool)>();
            Game.Entities.Events.EntitySpawnedEvent += (entity, sceneId, wasLoaded) => spawned.Add((entity, sceneId, wasLoaded));

            Entity crate = Game.Entities.SpawnEntity("crate", new Vector3(3f, 0f, 5f), Quaternion.identity, Vector3.one);

            Assert.Equal("Crate", crate.Id);
            Assert.Equal(new Vector3(3f, 0f, 5f), crate.transform.position);
            Assert.NotEqual(Guid.Empty, crate.InstanceGuid);
            Assert.Equal((crate, SceneId, false), Assert.Single(spawned));
            Assert.Same(crate, scene.EntityTracker.Get(crate.InstanceGuid));
            Assert.Same(crate, Game.Entities.GetEntity(crate.InstanceGuid));
        }

        [Fact]
        public void SpawningAnUnknownIdLogsAndReturnsNullWithoutAnEvent()
        {
            StartInScene();
            int spawned = 0;
            Game.Entities.Events.EntitySpawnedEvent += (entity, sceneId, wasLoaded) => spawned++;

            Assert.Null(Game.Entities.SpawnEntity("Nothing"));

            Assert.Contains("Error: Failed to spawn entity 'Nothing', not found.", Log.Messages);
            Assert.Equal(0, spawned);
        }

        [Fact]
        public void DamageLowersHealthRaisesTheEventAndKillsTheEntityAtZero()
        {
            AddEntity<Entity>("Crate", 50);
            AddEntity<Entity>("Rock", 0);
            Scene scene = StartInScene();
            Entity crate = Spawn("Crate");
            Entity rock = Spawn("Rock", 1f);
            var healthEvents = new List<float>();
            Game.Entities.Events.EntityHealthModifiedEvent += (guid, amount, modifier) => healthEvents.Add(amount);

            scene.EntityStats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -20f, crate.InstanceGuid, rock.InstanceGuid));
            EngineLoop.RunFrame();

            Assert.Equal((30f, 50f), crate.Stats.GetStatValue(StatType.Health));
            Assert.Equal(new List<float> { -20f }, healthEvents);
            Assert.Equal(EntityLifeState.Alive, crate.Stats.LifeState);

            scene.EntityStats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -45f, crate.InstanceGuid, rock.InstanceGuid));
            EngineLoop.RunFrame();

            Assert.Equal(0f, crate.Stats.GetStatValue(StatType.Health).Current);
            Assert.Equal(EntityLifeState.Dying, crate.Stats.LifeState);
            EngineLoop.RunFrame();
            Assert.Equal(EntityLifeState.Dead, crate.Stats.LifeState);
            Assert.Null(scene.EntityTracker.Get(crate.InstanceGuid));
            Assert.True(crate == null);
        }
    }
}
