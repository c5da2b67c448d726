using System.Collections.Generic;

namespace IXNOREN.Database
{
    /// <summary>
    /// Contains mapping of EntityId-EntityType_id that were synced from the database
    /// </summary>
    public static class EntityLookup
    {
        /// <summary>
        /// Keys are lower-cased entity ids; filled only by Sync, so lookups before sync return -1.
        /// </summary>
        static Dictionary<string, int> EntityMap { get; } = new Dictionary<string, int>();

        const string SyncQuery = "SELECT entity_tid, entity_id FROM entity";

        /// <summary>
        /// Queries the Database table for Id-Tid mapping to use at runtime
        /// </summary>
        public static void Sync()
        {
            using (var context = new DatabaseContext())
            {
                var results = context.ExecuteReader(SyncQuery);
                for (int idx = 0; idx < results.RowCount; idx++)
                {
                    // Rows whose tid is null or not an integer are skipped rather than stored.
                    if (int.TryParse(results.GetValue("entity_tid", idx), out var tid))
                    {
                        // Lower-casing makes lookup case-insensitive; two ids that differ only by
                        // case overwrite each other, last row wins.
                        EntityMap[results.GetValue("entity_id", idx).ToLower()] = tid;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Type_id for the provided entity_id
        /// </summary>
        public static int GetTid(string entityId)
        {
            // Returns -1 for unknown ids; a null id throws.
            if (EntityMap.TryGetValue(entityId.ToLower(), out var tid))
            {
                return tid;
            }
            return -1;
        }
    }
}
