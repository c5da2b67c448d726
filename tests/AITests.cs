/*
 * Tests the game's behaviour tree conditionals on spawned characters: picking and ordering nearby
 * entities by type and range, clearing that list when none qualify, and tracking whether the
 * target is alive. A Reached action placed after the conditional acts as a probe; its count shows
 * whether the tree got past the conditional. Each test registers content, starts a scene, spawns
 * entities and advances the engine loop a set number of frames before asserting. The last test
 * checks the error logged for an EntityAI with no tree.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.AI;
using IXNOREN.AI.Tasks.Conditionals;
using IXNOREN.Entities;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The game's behaviour tree conditionals, ticked by the character's BehaviorTree.
    /// </summary>
    public sealed class AITests : EngineTest
    {
        /// <summary>
        /// The task after the conditional: the tree reaches it only when the conditional succeeds.
        /// </summary>
        private sealed class Reached : Action
        {
            /// <summary>
            /// How many times the tree got past the conditional; the tests expect 0 when it should
            /// block and 1 when it should pass.
            /// </summary>
            public int Count;

            public override TaskStatus OnUpdate()
            {
                Count++;
                return TaskStatus.Success;
            }
        }

        [Fact]
        public void AreEntitiesNearbySucceedsWithTheCharactersInRangeNearestFirst()
        {
            var reached = new Reached();
            // With range 5 from the wolf at (10,0,10), the deer at (10,0,12) is 2 away and the
            // deer at (14,0,10) is 4 away, so both count. The deer at (20,0,10) is 10 away and is
            // left out. The rock, 1 away, is skipped because it is not a Character.
            AddCharacter<CharacterEntity>("Wolf", 0, new AreEntitiesNearby { EntityType = EntityType.Character, Distance = 5f }, reached);
            AddCharacter<CharacterEntity>("Deer");
            AddEntity<Entity>("Rock", 0);
            StartInScene();
            var wolf = (CharacterEntity)Game.Entities.SpawnEntity("Wolf", new Vector3(10f, 0f, 10f), Quaternion.identity, Vector3.one);
            Entity far = Game.Entities.SpawnEntity("Deer", new Vector3(14f, 0f, 10f), Quaternion.identity, Vector3.one);
            Entity near = Game.Entities.SpawnEntity("Deer", new Vector3(10f, 0f, 12f), Quaternion.identity, Vector3.one);
            Game.Entities.SpawnEntity("Deer", new Vector3(20f, 0f, 10f), Quaternion.identity, Vector3.one);
            Game.Entities.SpawnEntity("Rock", new Vector3(11f, 0f, 10f), Quaternion.identity, Vector3.one);

            EngineLoop.RunFrames(3);

            Assert.Equal(1, reached.Count);
            // The order near then far is the reverse of the spawn order, so the list must be
            // sorted by distance.
            Assert.Equal(new List<Entity> { near, far }, wolf.AI.Context.NearbyEntities);
        }

        [Fact]
        public void IsTargetCharacterAliveRunsWhileTheTargetLivesAndSucceedsOnceItDies()
        {
            var reached = new Reached();
            AddCharacter<CharacterEntity>("Wolf", 0, new IsTargetCharacterAlive(), reached);
            AddCharacter<CharacterEntity>("Deer").GetComponent<EntityStats>().DestroyDelay = 60;
            Scene scene = StartInScene();
            var wolf = (CharacterEntity)Game.Entities.SpawnEntity("Wolf", new Vector3(10f, 0f, 10f), Quaternion.identity, Vector3.one);
            Entity deer = Game.Entities.SpawnEntity("Deer", new Vector3(10f, 0f, 12f), Quaternion.identity, Vector3.one);
            // The target is set straight on the AI context, so the conditional has one without any
            // other task choosing it.
            wolf.AI.Context.TargetObject = deer.gameObject;

            EngineLoop.RunFrames(5);
            // While the deer lives the conditional keeps running, so the probe is never reached.
            Assert.Equal(0, reached.Count);

            // The lethal health change is queued on the scene's EntityStats; the frames that
            // follow give it time to take effect.
            scene.EntityStats.EnqueueModification(new StatModificationDescriptor(StatType.Health, -100f, deer.InstanceGuid, wolf.InstanceGuid));
            EngineLoop.RunFrames(3);

            Assert.Equal(1, reached.Count);
        }

        [Fact]
        public void AreEntitiesNearbyFailsAndClearsTheListWhenNoneOfTheTypeIsInRange()
        {
            var reached = new Reached();
            AddCharacter<CharacterEntity>("Wolf", 0, new AreEntitiesNearby { EntityType = EntityType.Character, Distance = 5f }, reached);
            AddCharacter<CharacterEntity>("Deer");
            AddEntity<Entity>("Rock", 0);
            StartInScene();
            var wolf = (CharacterEntity)Game.Entities.SpawnEntity("Wolf", new Vector3(10f, 0f, 10f), Quaternion.identity, Vector3.one);
            Game.Entities.SpawnEntity("Rock", new Vector3(11f, 0f, 10f), Quaternion.identity, Vector3.one);
            // This deer is 6 away, just outside the range of 5, and the rock is in range but not a
            // Character.
            Game.Entities.SpawnEntity("Deer", new Vector3(16f, 0f, 10f), Quaternion.identity, Vector3.one);
            // Seeding the list with a stale entry lets the null assert prove the conditional
            // clears it rather than leaving it as it was.
            wolf.AI.Context.NearbyEntities = new List<Entity> { wolf };

            EngineLoop.RunFrames(3);

            Assert.Equal(0, reached.Count);
            Assert.Null(wolf.AI.Context.NearbyEntities);
        }

        [Fact]
        public void AnEntityAIWithoutATreeLogsItsEntity()
        {
            // The EntityAI is added with no tree assigned, so spawning must log an error naming
            // the entity.
            AddCharacter<CharacterEntity>("Wolf").gameObject.AddComponent<EntityAI>();
            StartInScene();

            Spawn("Wolf");

            Assert.Contains("Error: Entity 'Wolf' is missing a behaviour tree.", Log.Messages);
        }
    }
}
