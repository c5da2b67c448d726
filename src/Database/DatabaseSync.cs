/*
 * Inserts any missing static ids into the database's lookup tables: scene and entity ids from the
 * game's dictionaries, and the names of three enums. Sync runs at most once per save slot per
 * process. It opens one context for all six tables, and each table is filled in its own
 * transaction with a single parameterised INSERT OR IGNORE.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using IXNOREN.Items;
using IXNOREN.World;

namespace IXNOREN.Database
{
    public static class DatabaseSync
    {
        // One-time sync per save-slot per runtime
        private static readonly List<bool> HasSyncedThisRun;

        /// <summary>
        /// Three flags, one per save slot, so only slots 0, 1 and 2 are accepted.
        /// </summary>
        static DatabaseSync()
        {
            HasSyncedThisRun = new List<bool>(3);  
            for (int idx = 0; idx < 3; idx++)
            {
                HasSyncedThisRun.Add(false);
            }
        }

        /// <summary>
        /// Adds missing database record for static MonoBehaviour instances in the project
        /// </summary>
        public static void Sync(int saveSlot)
        {
            // For example, slot 3 or slot -1 is logged and ignored.
            if (saveSlot < 0 || saveSlot >= HasSyncedThisRun.Count)
            {
                Logger.Error($"Invalid save slot ({saveSlot}) provdied to DatabaseSync");
                return;
            }

            if (HasSyncedThisRun[saveSlot])
            {
                return;
            }

            // All six table syncs share this one connection and run in a fixed order.
            using (var context = new DatabaseContext())
            {
                SyncScenes(context);
                SyncWorldSegmentDistances(context);
                SyncEntities(context);
                SyncItems(context);
                SyncEquipmentSlots(context);
                SyncGuiResourceTypes(context);
            }

            // The flag is set only after every table synced. If an exception escapes the block,
            // the flag stays false and the next call tries again.
            HasSyncedThisRun[saveSlot] = true;
        }

        private static void SyncScenes(DatabaseContext context)
        {
            var allScenes = GameManager.Instance.Scenes.SceneDictionary.GetAllIds();
            SyncTable(context, "scene", "scene_id", allScenes);
        }

        private static void SyncWorldSegmentDistances(DatabaseContext context)
        {
            // Enum member names, not numeric values, are stored as the ids.
            var allSegmentDistances = typeof(IXNOREN.World.WorldSegmentDistance).GetEnumNames().ToList();
            SyncTable(context, "world_segment_distance", "world_segment_distance_id", allSegmentDistances);
        }

        private static void SyncEntities(DatabaseContext context)
        {
            var allEntities = GameManager.Instance.Entities.EntityDictionary.GetAllIds();
            SyncTable(context, "entity", "entity_id", allEntities);
        }

        private static void SyncItems(DatabaseContext context)
        {
            var allItems = GameManager.Instance.Items.ItemDictionary.GetAllIds();
            SyncTable(context, "item", "item_id", allItems);
        }

        private static void SyncEquipmentSlots(DatabaseContext context)
        {
            var allSlots = typeof(PaperDollSlotType).GetEnumNames().ToList();
            SyncTable(context, "equipment_slot", "equipment_slot_id", allSlots);
        }

        private static void SyncGuiResourceTypes(DatabaseContext context)
        {
            var allResourceTypes = typeof(IXNOREN.UI.GuiResourceType).GetEnumNames().ToList();
            // Here the column name is the same as the table name, gui_resource_type.
            SyncTable(context, "gui_resource_type", "gui_resource_type", allResourceTypes);
        }

        private static void SyncTable(DatabaseContext context, string table, string column, List<string> allIds)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT OR IGNORE INTO ").Append(table).Append(" (").Append(column).Append(") VALUES (@id)");

            string sql = builder.ToString();
            // One command and one parameter are reused for every id, and the transaction commits
            // all inserts together. An empty list commits an empty transaction.
            using (var transaction = context.DbConnection.BeginTransaction())
            using (var command = new SqliteCommand(sql, context.DbConnection, transaction))
            {
                var idParam = command.CreateAndAddParameter("@id");
                foreach (var id in allIds)
                {
                    idParam.Value = id;
                    command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }
    }
}
