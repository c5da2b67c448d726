using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.Input;
using IXNOREN.Items;
using IXNOREN.Utils;
using IXNOREN.World;
using IXNOREN.World.Terraform;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Building and terraforming from the player's tools on the shipped Meadow, driven with the
    /// start's commands: build mode with the armed hammer, the build menu, placing the aimed preview
    /// at the cost of its recipe, demolishing with the refund, and the terraform tool's modes with the
    /// autosave of the changed ground. Everything happens on the ground in front of the spawn.
    /// </summary>
    public sealed class BuildingTests : EngineTest
    {
        private const string HammerSlot = "InventoryGrid (2, 0)";
        private const string TerraformToolSlot = "InventoryGrid (3, 0)";

        /// <summary>
        /// The buildables built since play started.
        /// </summary>
        private readonly List<Guid> Built = new List<Guid>();

        private int Planks => Game.PlayerData.Player.Inventory.GetItemCount("Plank");

        private List<Entity> Standing => Built.Select(guid => Game.Entities.GetEntity(guid)).Where(entity => entity != null).ToList();

        /// <summary>
        /// Equips the tool in the inventory slot in the right hand from the inventory screen, closes
        /// it and arms the tool, as a player does.
        /// </summary>
        private void EquipAndArm(string slot)
        {
            Tap("OpenInventory");
            Command("frames 2");
            Command($"drag \"{slot}\" \"PaperDollGrid (0, 0)\"");
            Tap("CloseMenu");
            Tap("ToggleWeapon");
            Command("frames 60");
        }

        /// <summary>
        /// Turns the camera by the mouse movement and lets it settle.
        /// </summary>
        private static void Look(string delta)
        {
            Command("set Look " + delta);
            Command("set Look 0 0");
            Command("frames 60");
        }

        private static void Click(string button)
        {
            Command("point " + button);
            Tap("Click");
            Command("point");
        }

        /// <summary>
        /// Starts play with the hammer armed in build mode, aiming at the ground a few units in front
        /// of the player.
        /// </summary>
        private void StartBuilding()
        {
            StartPlay();
            Game.Build.Events.BuildableBuiltEvent += (id, guid, position) => Built.Add(guid);
            EquipAndArm(HammerSlot);
            Tap("ToggleBuildMode");
            Look("0 510");
        }

        [Fact]
        public void TheArmedHammerEntersBuildModeWithThePreviewAndTheToggleLeavesIt()
        {
            StartPlay();
            Tap("ToggleBuildMode");
            Assert.Equal(InputMode.Game, Game.Input.CurrentMode);

            EquipAndArm(HammerSlot);
            Tap("ToggleBuildMode");
            Look("0 510");

            Assert.Equal(InputMode.Build, Game.Input.CurrentMode);
            GameObject preview = Game.PlayerData.PlayerController.BuildModeController.Preview.PreviewInstance;
            Assert.Equal("Foundation(Clone)", preview.name);
            Assert.True(preview.activeSelf);
            Assert.Contains("GameGui/Hud/InputInfo: Input Mode: Build", Example.Program.ShowScreen());

            Tap("ToggleBuildMode");

            Assert.Equal(InputMode.Game, Game.Input.CurrentMode);
            Assert.False(preview.activeSelf);
        }

        [Fact]
        public void TheBuildMenuShowsTheSetsBuildablesAndRecipeAndChoosingOneStartsItsPreview()
        {
            StartBuilding();
            Vector3 aimed = Game.PlayerData.PlayerController.BuildModeController.Preview.Position;

            Tap("OpenBuildMenu");
            Command("frames 2");
            Click("BuildableGrid (1, 0)");

            string screen = Example.Program.ShowScreen();
            Assert.Contains("screens BuildMenu", screen);
            foreach (string set in new[] { "Basic", "Wood", "General" })
            {
                Assert.Contains($"GameGui/BuildMenu/BuildSetGrid/BuildSetButton(Clone)/Text: {set}", screen);
            }
            Assert.Contains("[slot] BuildableGrid (0, 0): Wooden Foundation", screen);
            Assert.Contains("[slot] BuildableGrid (1, 0): Wooden Wall", screen);
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Name: Wooden Wall", screen);
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Description: A wall of upright planks.", screen);
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Recipe0/Name: Plank", screen);
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Recipe0/Count: 8 / 4", screen);

            // Pointing at another buildable shows its own recipe while the pointer stays.
            Command("point BuildableGrid (0, 0)");
            Command("frames 2");
            screen = Example.Program.ShowScreen();
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Name: Wooden Foundation", screen);
            Assert.Contains("GameGui/BuildMenu/InfoPane/Panel/Recipe0/Count: 8 / 3", screen);
            Command("point");

            Tap("CloseMenu");
            Command("frames 5");

            Assert.Equal(InputMode.Build, Game.Input.CurrentMode);
            Assert.Equal("Buildables/Wood/Wall", Game.Build.PreviewId);
            GameObject wall = GameObject.Find("Wall(Clone)");
            Assert.True(wall.activeInHierarchy);
            Assert.InRange(Vector3.Distance(aimed, wall.transform.position), 0f, 0.05f);
        }

        [Fact]
        public void AttackPlacesTheAimedPreviewForItsRecipeAndSavesItAndWithoutThePlanksFailsTakingNothing()
        {
            StartBuilding();
            BuildablePreview preview = Game.PlayerData.PlayerController.BuildModeController.Preview;
            Vector3 aimed = preview.Position;
            Assert.True(preview.ValidPosition);
            Assert.InRange(aimed.z - Game.PlayerData.Player.transform.position.z, 2f, 8f);

            Tap("Attack");
            Command("frames 2");

            Entity foundation = Assert.Single(Standing);
            Assert.Equal(aimed, foundation.transform.position);
            Assert.NotNull(foundation.GetComponent<BuildableReference>());
            Assert.Equal(5, Planks);

            // A second one on top of it takes three more; the two left build nothing.
            Look("1 0");
            Tap("Attack");
            Assert.Equal(2, Planks);
            var failed = new List<string>();
            Game.Build.Events.BuildableBuildFailedEvent += (id, position) => failed.Add(id);
            Look("-1 0");
            Assert.False(preview.ValidPosition);
            Tap("Attack");
            Command("frames 2");

            Assert.Equal(new[] { "Buildables/Wood/Foundation" }, failed);
            Assert.Equal(2, Planks);
            Assert.Equal(2, Standing.Count);
            Game.Threads.Sync();
            using var database = new SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(Game.Saves.GetSaveFilePath(0)), "IXNOREN.db"));
            database.Open();
            using SqliteCommand query = database.CreateCommand();
            query.CommandText = "select count(*) from entity_instance i join entity e on e.entity_tid = i.entity_tid where e.entity_id = 'buildables/wood/foundation'";
            Assert.Equal(2L, query.ExecuteScalar());
        }

        [Fact]
        public void DestroyBuildableRemovesTheAimedBuildableAndRefundsItsRecipeAsPlanksInTheWorld()
        {
            StartBuilding();
            Tap("Attack");
            Entity foundation = Assert.Single(Standing);

            Vector3 position = foundation.transform.position;
            var refund = new List<Item>();
            Game.Items.Events.ItemSpawnedEvent += item => refund.Add(item);

            Look("1 0");
            Assert.Same(foundation.gameObject, Game.Build.TargetSystem.Target.BuildableGo);
            Tap("DestroyBuildable");
            Command("frames 5");

            Assert.Empty(Standing);
            Assert.Equal(3, refund.Count);
            Assert.All(refund, item => Assert.Equal("Plank", item.Descriptor.Id));
            Assert.All(refund, item => Assert.False(item.IsInInventory));
            Assert.All(refund, item => Assert.InRange(Vector3.Distance(item.Proxy.transform.position, position), 0f, 2f));
            Assert.Equal(5, Planks);
        }

        [Fact]
        public void TheTerraformToolsButtonsChooseRaiseLowerAndFlattenTheAimedGroundAndTheAutosaveKeepsIt()
        {
            StartPlay();
            TerrainGrid terrain = Game.World.Terrain;
            string heightFile = Path.Combine(Game.Saves.GetSceneDirectory(0, "Meadow"), "TerrainHeightData_8_8.raw");
            byte[] generated = File.ReadAllBytes(heightFile);
            var done = new List<TerraformMode>();
            var failed = new List<(TerraformMode, bool outOfRange, bool tooSteep)>();
            Game.World.Events.TerraformEvent += (mode, adjustments) => done.Add(mode);
            Game.World.Events.TerraformFailedEvent += (mode, outOfRange, tooSteep, blocked, source) => failed.Add((mode, outOfRange, tooSteep));
            EquipAndArm(TerraformToolSlot);
            Tap("ToggleBuildMode");
            Look("30 510");
            Assert.Equal(InputMode.Terraform, Game.Input.CurrentMode);
            TerraformTarget target = Game.Terraform.PlayerTarget;
            Assert.Equal(TerraformMode.Lower, target.Mode);
            Assert.True(target.HasPosition);

            Click("TerraformModeButtons (0, 0)");
            Assert.Equal(TerraformMode.Raise, target.Mode);
            (int x, int z) = ((int)target.Position.x, (int)target.Position.z);
            float ground = terrain.GetHeight(x, z);
            float collider = ColliderHeight(x, z);
            float aimed = target.Position.y;
            Tap("Attack");
            Command("frames 90");

            Assert.True(terrain.GetHeight(x, z) > ground);
            Assert.True(target.Position.y > aimed);
            // The segment's mesh is rebuilt: the ground's collider stands at the new height.
            Assert.True(ColliderHeight(x, z) > collider);

            Click("TerraformModeButtons (1, 0)");
            aimed = target.Position.y;
            for (int i = 0; i < 3; i++)
            {
                Tap("Attack");
                Command("frames 90");
            }
            Assert.True(target.Position.y < aimed);

            // Flattening on the pit's west edge, where the ground rises, finds it too steep and leaves it.
            Look("-200 160");
            Click("TerraformModeButtons (2, 0)");
            float[] pit = Heights(terrain, target);
            Tap("Attack");
            Command("frames 5");

            Assert.Equal(new[] { TerraformMode.Raise, TerraformMode.Lower, TerraformMode.Lower, TerraformMode.Lower }, done);
            Assert.Equal(new[] { (TerraformMode.Flatten, false, true) }, failed);
            Assert.Equal(pit, Heights(terrain, target));
            Assert.Contains("GameGui/Hud/AlertText: The ground is too steep here.", Example.Program.ShowScreen());

            // Looking up aims at no ground: the action fails as out of range.
            Command("frames 30");
            Look("0 -1200");
            Assert.False(target.HasPosition);
            Tap("Attack");
            Command("frames 5");
            Assert.Equal((TerraformMode.Flatten, true, false), failed.Last());
            Assert.Equal(4, done.Count);

            RunFramesUntil(() => !File.ReadAllBytes(heightFile).SequenceEqual(generated));
            Game.Threads.Sync();
            Assert.NotEqual(generated, File.ReadAllBytes(heightFile));
        }

        /// <summary>
        /// The height at which a ray from above meets the terrain's colliders.
        /// </summary>
        private static float ColliderHeight(int x, int z)
        {
            Assert.True(Physics.Raycast(new Vector3(x, 100f, z), Vector3.down, out RaycastHit hit, 200f, LayerMasks.Only(3)));
            return hit.point.y;
        }

        /// <summary>
        /// The heights of the cells around the target, as far as a terraform action reaches.
        /// </summary>
        private static float[] Heights(TerrainGrid terrain, TerraformTarget target)
        {
            var heights = new List<float>();
            for (int z = (int)target.Position.z - 2; z <= (int)target.Position.z + 2; z++)
            {
                for (int x = (int)target.Position.x - 2; x <= (int)target.Position.x + 2; x++)
                {
                    heights.Add(terrain.GetHeight(x, z));
                }
            }
            return heights.ToArray();
        }
    }
}
