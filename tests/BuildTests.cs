using System;
using System.Collections.Generic;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.Items;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Placing buildables through the BuildManager at the cost of their recipe, and the refund when
    /// one is destroyed.
    /// </summary>
    public sealed class BuildTests : EngineTest
    {
        /// <summary>
        /// A wall costing three planks, a player, and four planks in the player's inventory.
        /// </summary>
        private PlayerEntity StartWithPlayerAndPlanks()
        {
            AddPlayer();
            AddItem<Item>("Plank", 10).StackCount = 4;
            var wall = AddEntity<Entity>("Wall", 50, EntitySet.Buildables).gameObject.AddComponent<BuildableDescriptor>();
            wall.Set = BuildSet.Basic;
            wall.Recipe = new Recipe();
            wall.Recipe.ItemInput.Add(new RecipeInputItem { ItemId = "Plank", Count = 3 });
            Scene scene = StartInScene();
            Spawn("Player", 20f, 20f);
            PlayerEntity player = Game.PlayerData.Player;
            Game.Items.SpawnItem("Plank", player.InstanceGuid, scene);
            return player;
        }

        [Fact]
        public void BuildingTakesTheRecipeFromThePlayerAndDestroyingTheBuildableRefundsIt()
        {
            PlayerEntity player = StartWithPlayerAndPlanks();
            var built = new List<Guid>();
            Game.Build.Events.BuildableBuiltEvent += (id, guid, position) => built.Add(guid);

            Assert.True(Game.Build.TryCreateBuildable("Wall", new Vector3(30f, 0f, 30f), Quaternion.identity));
            EngineLoop.RunFrame();

            Entity wall = Game.Entities.GetEntity(Assert.Single(built));
            Assert.Equal(new Vector3(30f, 0f, 30f), wall.transform.position);
            Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
            Assert.NotNull(wall.GetComponent<BuildableReference>());
            Assert.Null(wall.GetComponent<BuildableDescriptor>());
            Assert.True(Game.Build.IsBuildable(wall.gameObject));

            var refunded = new List<Item>();
            Game.Items.Events.ItemSpawnedEvent += item => refunded.Add(item);
            Game.Build.DestroyBuildable(wall.gameObject);
            EngineLoop.RunFrames(3);

            Assert.Null(Game.Entities.GetEntity(wall.InstanceGuid));
            Assert.Equal(3, refunded.Count);
            Assert.All(refunded, item => Assert.Equal("Plank", item.Descriptor.Id));
            Assert.All(refunded, item => Assert.False(item.IsInInventory));
        }

        [Fact]
        public void BuildingWithoutTheRecipeItemsFailsAndTakesNothing()
        {
            PlayerEntity player = StartWithPlayerAndPlanks();
            Assert.True(Game.Build.TryCreateBuildable("Wall", new Vector3(30f, 0f, 30f), Quaternion.identity));
            var failed = new List<string>();
            Game.Build.Events.BuildableBuildFailedEvent += (id, position) => failed.Add(id);
            int spawned = 0;
            Game.Entities.Events.EntitySpawnedEvent += (entity, sceneId, wasLoaded) => spawned++;

            Assert.False(Game.Build.TryCreateBuildable("Wall", new Vector3(40f, 0f, 30f), Quaternion.identity));

            Assert.Equal(new List<string> { "Wall" }, failed);
            Assert.Equal(1, player.Inventory.GetItemCount("Plank"));
            Assert.Equal(0, spawned);
        }
    }
}
