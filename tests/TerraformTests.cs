/*
 * Loads the test world scene and drives the terraform code in three ways. The first is the
 * player's TerraformTarget with OnTerraformAction. The second is the Raise, Lower and Flatten
 * operations run on a Circle. The third is TerrainGrid's height access and segment lookup. Heights
 * come in two scales: SetHeight and GetHeight01 use 0..1 of the terrain range, while
 * SetWorldHeight and GetHeight use world units, so a stored 0.25 reads as 25. Each operation
 * returns whether anything changed together with a list of per-cell adjustments, which DeltaAt
 * searches by cell. LoadWorld waits for the scene to be ready, and every test that touches terrain
 * calls it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.Utils;
using IXNOREN.World;
using IXNOREN.World.Terraform;
using UnityEngine;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Terraforming rules on a test world with known heights (flat at 25 of 0..100, 64 cells in 2 x 2
    /// segments): the raise limit, the operations and their shape, and the terrain heights they rest
    /// on. The player's terraform job on the shipped Meadow is in BuildingTests.
    /// </summary>
    public sealed class TerraformTests : EngineTest
    {
        [Fact]
        public void RaisingGroundThatSpansMoreThanTheToolsLimitFailsAsTooSteepAndLeavesIt()
        {
            GameManager manager = LoadWorld();
            TerrainGrid terrain = manager.World.Terrain;
            var steep = new List<TerraformMode>();
            // Only failures flagged too steep and not out of range are counted, so an out-of-range
            // failure cannot pass the test.
            manager.World.Events.TerraformFailedEvent += (mode, outOfRange, tooSteep, blocked, source) =>
            {
                if (tooSteep && !outOfRange)
                {
                    steep.Add(mode);
                }
            };
            // Allows a raise span of only 5 units while asking for a 10-unit raise.
            manager.Terraform.PlayerTarget.SetContraints(flattenMaxDelta: 5f, raiseMaxDelta: 5f, raiseLowerAmount: 10f);
            // The neighbour of the target cell is set 10 above the flat 25, which is twice the
            // allowed span.
            terrain.SetWorldHeight(21, 20, 35f);

            // Act targets cell (20, 20), whose neighbour (21, 20) holds the raised 35.
            Act(manager, TerraformMode.Raise, 20, 20);

            Assert.Equal(new[] { TerraformMode.Raise }, steep);
            // Both cells must be unchanged, to 3 decimals, after the failed raise.
            Assert.Equal(35f, terrain.GetHeight(21, 20), 3);
            Assert.Equal(25f, terrain.GetHeight(20, 20), 3);
        }

        [Fact]
        public void RaiseFillsUpFromTheLowestCellAndLowerCutsDownFromTheHighest()
        {
            Arda world = LoadWorld().World;
            TerrainGrid terrain = world.Terrain;
            // A circle of radius 2 around cell (20, 20). It covers the 3 x 3 block shown in the
            // circle test.
            var circle = new Circle(WorldBounds(terrain), 20, 20, 2f, 1);
            // The centre is set to 0.5 while the rest stay at the flat 0.25, which gives the
            // operations a single high cell.
            terrain.SetHeight(20, 20, 0.5f);

            // 10 world units is 0.1 of the 0..100 range. The low cells rise from 0.25 to 0.35,
            // while the centre at 0.5 gets a delta of 0.
            var (raised, raises) = new RaiseOperation(10f).Execute(world, circle);
            Assert.True(raised);
            Assert.Equal(0.5f, terrain.GetHeight01(20, 20));
            Assert.Equal(0.35f, terrain.GetHeight01(21, 20), 4);
            Assert.Equal(0f, DeltaAt(raises, 20, 20));
            Assert.Equal(0.1f, DeltaAt(raises, 21, 20), 4);

            // Lowering by 10 units cuts only the highest cell. The centre falls from 0.5 to 0.4,
            // and (21, 20) stays at 0.35 with a delta of 0.
            var (lowered, lowers) = new LowerOperation(10f).Execute(world, circle);
            Assert.True(lowered);
            Assert.Equal(0.4f, terrain.GetHeight01(20, 20), 4);
            Assert.Equal(0.35f, terrain.GetHeight01(21, 20), 4);
            Assert.Equal(-0.1f, DeltaAt(lowers, 20, 20), 4);
            Assert.Equal(0f, DeltaAt(lowers, 21, 20));

            // A zero amount changes nothing and reports no modification.
            Assert.False(new RaiseOperation(0f).Execute(world, circle).wasTerrainModified);
        }

        [Fact]
        public void FlattenLevelsEveryCellToTheCenterHeightAndReportsEachChange()
        {
            Arda world = LoadWorld().World;
            TerrainGrid terrain = world.Terrain;
            var circle = new Circle(WorldBounds(terrain), 20, 20, 2f, 1);
            // Origin levels the circle to the centre cell's height, which is still the flat 0.25
            // here.
            var flatten = new FlattenOperation(FlattenType.Origin, 1f, 1f, 0, 0);
            // One neighbour is set above and one at the bottom of the range, so their deltas come
            // out as -0.25 and +0.25.
            terrain.SetHeight(21, 20, 0.5f);
            terrain.SetHeight(19, 20, 0f);

            var (flattened, changes) = flatten.Execute(world, circle);
            Assert.True(flattened);
            circle.ForEach((x, z) => Assert.Equal(0.25f, terrain.GetHeight01(x, z)));
            Assert.Equal(-0.25f, DeltaAt(changes, 21, 20), 4);
            Assert.Equal(0.25f, DeltaAt(changes, 19, 20), 4);
            Assert.Equal(0f, DeltaAt(changes, 20, 20));
            // Flattening ground that is already level reports no change.
            Assert.False(flatten.Execute(world, circle).wasTerrainModified);

            // Ground at the bottom of the range levels as well.
            terrain.SetHeight(20, 20, 0f);
            // With the centre now at 0, the cells at 0.25 must come down to 0.
            Assert.True(flatten.Execute(world, circle).wasTerrainModified);
            Assert.Equal(0f, terrain.GetHeight01(21, 20));
        }

        [Fact]
        public void CircleCoversTheCellsStrictlyInsideItsRadiusWithinTheWorld()
        {
            // Bounds for a 64-cell world with heights 0..100, built directly so this test needs no
            // loaded world.
            Bounds bounds = MathUtils.CreateBounds(0, 63, 0, 100, 0, 63);
            var inside = new List<(int, int)>();
            new Circle(bounds, 20, 20, 2f, 1).ForEach((x, z) => inside.Add((x, z)));
            var atCorner = new List<(int, int)>();
            // A centre outside the world on x still yields the four corner cells, visited with x
            // varying first and z second.
            new Circle(bounds, -5, 0, 2f, 1).ForEach((x, z) => atCorner.Add((x, z)));

            // Cells on the axes at distance exactly 2, such as (22, 20), are left out. Diagonal
            // neighbours at about 1.41 are kept, which leaves 9 cells.
            Assert.Equal(9, inside.Count);
            Assert.All(inside, cell => Assert.True(Math.Abs(cell.Item1 - 20) <= 1 && Math.Abs(cell.Item2 - 20) <= 1));
            Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (1, 1) }, atCorner);
        }

        [Fact]
        public void TerrainHeightsLandInTheSegmentHoldingTheCellAndClampToTheWorld()
        {
            TerrainGrid terrain = LoadWorld().World.Terrain;

            // Cells 31 and 32 straddle the boundary between the first two segments, each 32 cells
            // wide.
            terrain.SetHeight(31, 5, 0.5f);
            terrain.SetHeight(32, 5, 0.75f);
            Assert.Equal(0.5f, terrain.GetTerrainByIndex(0, 0).GetHeight(31, 5));
            // World cell 32 is local cell 0 of segment (1, 0).
            Assert.Equal(0.75f, terrain.GetTerrainByIndex(1, 0).GetHeight(0, 5));
            Assert.Equal(0.5f, terrain.GetHeight01(31, 5));
            Assert.Equal(0.75f, terrain.GetHeight01(32, 5));
            Assert.Same(terrain.GetTerrainByIndex(1, 0), terrain.GetTerrainByPosition(32f, 5f));

            // Out of the grid: clamped to the edge segment, or none when clamping is off.
            Assert.Same(terrain.GetTerrainByIndex(1, 0), terrain.GetTerrainByIndex(5, -1));
            // (80, 70) lies past the 64-cell world on both axes and clamps to the far corner
            // segment.
            Assert.Same(terrain.GetTerrainByIndex(1, 1), terrain.GetTerrainByPosition(80f, 70f));
            Assert.Null(terrain.GetTerrainByIndex(2, 0, false));
            // Position 64 is one past the last cell, so with clamping off no segment is returned.
            Assert.Null(terrain.GetTerrainByPosition(64f, 5f, false));
            terrain.SetHeight(0, 5, 0.6f);
            // A read at x = -3 clamps to edge cell 0.
            Assert.Equal(0.6f, terrain.GetHeight01(-3, 5));

            // World heights are held within the terrain's range.
            terrain.SetWorldHeight(10, 10, 500f);
            terrain.SetWorldHeight(11, 10, -50f);
            // 500 clamps to the top of the 0..100 range and -50 to the bottom.
            Assert.Equal(100f, terrain.GetHeight(10, 10));
            Assert.Equal(0f, terrain.GetHeight(11, 10));

            // Heights in other limits are remapped into the world's on a copy of the caller's array.
            var zone = new float[32, 32];
            CollectionUtils.Fill(ref zone, 0.5f);
            // In the zone's 0..40 range, 0.5 means 20 world units. That is 0.2 of the world's
            // 0..100.
            Assert.True(terrain.UpdateHeightData(zone, 0, 0, 0f, 40f));
            Assert.Equal(0.2f, terrain.GetHeight01(5, 5), 4);
            Assert.All(zone.Cast<float>(), height => Assert.Equal(0.5f, height));

            // A world that is not a whole number of tiles gives the strip past them the edge tile.
            var strip = new TerrainGrid(100, 3, 0f, 10f);
            // Position (99, 99) lies in the last unit of a 100-wide world and resolves to the
            // corner tile (2, 2).
            Assert.Same(strip.GetTerrainByIndex(2, 2), strip.GetTerrainByPosition(99f, 99f));
        }

        /// <summary>
        /// Adds the test world scene under SceneId, starts the game on it, and steps frames until
        /// the main scene reports Ready. The assertion after the wait fails the test if the scene
        /// never became ready, instead of letting the test run on terrain that has not loaded.
        /// </summary>
        private GameManager LoadWorld()
        {
            AddWorldScene(SceneId);
            GameManager manager = StartGame(SceneId);
            RunFramesUntil(() => manager.Scenes.Main?.Ready == true);
            Assert.True(manager.Scenes.Main?.Ready);
            return manager;
        }

        /// <summary>
        /// Performs a player terraform action at a cell. It sets the mode, places the target at the
        /// cell's current world height, and passes the target to OnTerraformAction, so the limits
        /// set on PlayerTarget govern the result.
        /// </summary>
        private static void Act(GameManager manager, TerraformMode mode, int x, int z)
        {
            TerraformTarget target = manager.Terraform.PlayerTarget;
            target.SetMode(mode);
            target.SetPosition(new Vector3(x, manager.World.Terrain.GetHeight(x, z), z));
            manager.Terraform.OnTerraformAction(target);
        }

        /// <summary>
        /// Covers every cell index from 0 to WorldDimensions - 1, with the terrain's own height
        /// range on y.
        /// </summary>
        private static Bounds WorldBounds(TerrainGrid terrain)
        {
            return MathUtils.CreateBounds(0, terrain.WorldDimensions - 1, terrain.MinHeight, terrain.MaxHeight, 0, terrain.WorldDimensions - 1);
        }

        /// <summary>
        /// Single throws when the cell has no adjustment or more than one, so each cell checked
        /// must appear exactly once in the list.
        /// </summary>
        private static float DeltaAt(List<TerraformAdjustment> adjustments, int x, int z)
        {
            return adjustments.Single(adjustment => adjustment.X == x && adjustment.Z == z).Delta;
        }
    }
}
