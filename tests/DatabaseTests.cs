using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.World;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The save database through the running game: creation of the slot's file, the sync of the
    /// lookup tables from the dictionaries, and the entity and item instance commands on that file.
    /// They run under a culture with a decimal comma, as on a German machine: the commands write
    /// floats into their SQL with a decimal point all the same.
    /// </summary>
    public sealed class DatabaseTests : EngineTest
    {
        // Mixed case, as ids stand on the prefabs; the dictionaries and the sync lower-case them.
        private const string EntityId = "Wolf";
        private const string ItemId = "Torch";

        private readonly CultureInfo Culture = CultureInfo.CurrentCulture;

        public DatabaseTests()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            AddContent(EntityId);
        }

        public override void Dispose()
        {
            CultureInfo.CurrentCulture = Culture;
            base.Dispose();
        }

        [Fact]
        public void CreatedAndSyncedDatabaseGivesBackTheEntityAndItemInstancesWritten()
        {
            DatabaseManager database = StartGame().Database;
            database.TriggerDatabaseCreation();
            Assert.True(File.Exists(DatabaseContext.BuildDatabasePath()));
            database.TriggerDatabaseSync();
            Assert.True(SceneLookup.GetTid(SceneId) > 0);
            Assert.True(EntityLookup.GetTid(EntityId) > 0);
            Assert.True(ItemLookup.GetTid(ItemId) > 0);
            Scene scene = LoadScene();

            Guid entityGuid = Guid.NewGuid();
            Guid itemGuid = Guid.NewGuid();
            Quaternion rotation = Quaternion.Euler(0f, 90f, 0f);
            Run(database, new InsertEntityInstanceCommand(EntityId, scene, entityGuid, WorldSegmentDistance.Medium,
                new Vector3(600.5f, 12.25f, -3f), rotation, new Vector3(1f, 2f, 3f), true));
            Run(database, new InsertItemInstanceCommand(ItemId, scene, itemGuid, entityGuid, 2, PaperDollSlotType.None, 5,
                new Vector3(1f, 2f, 3f), rotation, false));

            EntityInstance entity = Assert.Single(GetEntities(database, scene));
            Assert.Equal(entityGuid, entity.guid);
            Assert.Equal(new Vector3(600.5f, 12.25f, -3f), entity.Position);
            Assert.Equal(rotation, entity.Rotation);
            Assert.Equal(new Vector3(1f, 2f, 3f), entity.Scale);
            Assert.True(entity.is_persistent);
            ItemInstance item = Assert.Single(GetItems(database, entityGuid));
            Assert.Equal((itemGuid, ItemId.ToLower(), 2, 5, PaperDollSlotType.None),
                (item.guid, item.item_id, item.inventory_slot_index, item.stacks_count, item.EquipmentSlot));
            Assert.Equal(new Vector3(1f, 2f, 3f), item.Position);

            Quaternion turned = Quaternion.Euler(0f, 180f, 0f);
            Run(database, new UpdateEntityInstanceCommand(entityGuid, scene, updatedPosition: new Vector3(7f, 8f, 9f), updatedRotation: turned));
            Run(database, new UpdateItemInstanceCommand(itemGuid, scene, updatedStacksCount: 3));

            entity = Assert.Single(GetEntities(database, scene));
            Assert.Equal((new Vector3(7f, 8f, 9f), turned, new Vector3(1f, 2f, 3f)), (entity.Position, entity.Rotation, entity.Scale));
            item = Assert.Single(GetItems(database, entityGuid));
            Assert.Equal((3, 2), (item.stacks_count, item.inventory_slot_index));

            Run(database, new DeleteEntityInstanceCommand(entityGuid));
            Run(database, new DeleteItemInstanceCommand(itemGuid));

            Assert.Empty(GetEntities(database, scene));
            Assert.Empty(GetItems(database, entityGuid));
        }

        [Fact]
        public void CreationIsSkippedWhenTheFileExistsAndKeepsItsRows()
        {
            DatabaseManager database = StartGame().Database;
            string path = DatabaseContext.BuildDatabasePath();
            Assert.False(DatabaseCreator.CreateDatabase("", DatabaseContext.BuildConnectionString(path)));
            Assert.False(File.Exists(path));

            database.TriggerDatabaseCreation();
            database.TriggerDatabaseSync();
            database.TriggerDatabaseCreation();

            Assert.Single(Log.Messages, m => m == "Info: Beginning database creation ...");
            Assert.Equal(new List<string> { "wolf" }, ReadIds("entity").Intersect(new[] { "wolf", "boar" }));
        }

        [Fact]
        public void SyncAfterARestartAddsOnlyTheNewIdsAndKeepsTheOldTids()
        {
            DatabaseManager database = StartGame().Database;
            database.TriggerDatabaseCreation();
            database.TriggerDatabaseSync();
            int wolfTid = EntityLookup.GetTid(EntityId);

            // The next run of the game knows one more entity, sorted before the first.
            EngineLoop.Reset();
            GameManager.Instance = null;
            ForgetSyncsOfThisRun();
            Addressables.Catalog.Clear();
            AddContent(EntityId, "Boar");
            database = StartGame().Database;
            database.TriggerDatabaseCreation();
            database.TriggerDatabaseSync();

            Assert.Equal(wolfTid, EntityLookup.GetTid(EntityId));
            Assert.True(EntityLookup.GetTid("Boar") > wolfTid);
            // The shipped content's ids are synced beside the test's.
            Assert.Equal(new List<string> { "wolf", "boar" }, ReadIds("entity").Intersect(new[] { "wolf", "boar" }));
            Assert.Single(ReadIds("scene"), SceneId.ToLowerInvariant());
        }

        [Fact]
        public void AFailingCommandRollsBackItsWholeBatchAndEveryCommandReportsFailure()
        {
            DatabaseManager database = StartGame().Database;
            database.TriggerDatabaseCreation();
            database.TriggerDatabaseSync();
            Scene scene = LoadScene();

            // A NaN position writes "NaN" into the SQL, which SQLite takes for an unknown column.
            var good = new InsertEntityInstanceCommand(EntityId, scene, Guid.NewGuid(), WorldSegmentDistance.Medium,
                Vector3.one, Quaternion.identity, Vector3.one, false);
            var bad = new InsertEntityInstanceCommand(EntityId, scene, Guid.NewGuid(), WorldSegmentDistance.Medium,
                new Vector3(float.NaN, 0f, 0f), Quaternion.identity, Vector3.one, false);
            database.RunCommandsImmediate(good, bad);

            Assert.All(new[] { good, bad }, c => Assert.True(c.HasRun && c.HasFailed));
            Assert.Empty(GetEntities(database, scene));
            Assert.Contains(Log.Messages, m => m.StartsWith("Error: ") && m.Contains("batched simple database commands"));
        }

        /// <summary>
        /// Runs the commands as one job and checks that each ran without failing.
        /// </summary>
        private static void Run(DatabaseManager database, params DatabaseCommandBase[] commands)
        {
            database.RunCommandsImmediate(commands);
            Assert.All(commands, c => Assert.True(c.HasRun && !c.HasFailed, c.GetType().Name));
        }

        private static List<EntityInstance> GetEntities(DatabaseManager database, Scene scene)
        {
            var command = new GetEntitiesCommand(EntityId, scene.Id);
            Run(database, command);
            return command.GetResults();
        }

        private static List<ItemInstance> GetItems(DatabaseManager database, Guid entityGuid)
        {
            var command = new GetItemsForEntityCommand(entityGuid);
            Run(database, command);
            return command.GetResults();
        }

        /// <summary>
        /// The ids of a lookup table, in the order of their tids.
        /// </summary>
        private static List<string> ReadIds(string table)
        {
            using (var context = new DatabaseContext())
            {
                return context.ExecuteReader($"SELECT {table}_id FROM {table} ORDER BY {table}_tid").GetValues(table + "_id");
            }
        }

        /// <summary>
        /// The scene as the loader gets it from the scene manager, started for a frame, with its
        /// world built as world generation builds it (a 1024 unit world of 4 x 4 segments).
        /// </summary>
        private Scene LoadScene()
        {
            Scene scene = GameManager.Instance.Scenes.GetOrCreateScene(SceneId);
            EngineLoop.RunFrame();
            scene.World.Rebuild(1024, 4, 0f, 100f, null);
            return scene;
        }

        /// <summary>
        /// A scene, an item and the given entities as prefabs under the labels their dictionaries
        /// load.
        /// </summary>
        private static void AddContent(params string[] entityIds)
        {
            AddScene(SceneId);
            AddItem<Item>(ItemId, 1);
            foreach (string entityId in entityIds)
            {
                AddEntity<Entity>(entityId, 0, EntitySet.Unknown);
            }
        }
    }
}
