using System.Collections.Generic;

namespace IXNOREN.Database
{
    /// <summary>
    /// Contains mapping of ItemId-ItemType_id that were synced from the database
    /// </summary>
    public static class ItemLookup
    {
        /// <summary>
        /// Keys are lower-cased item ids; filled only by Sync, so lookups before sync return -1.
        /// </summary>
        static Dictionary<string, int> ItemMap { get; } = new Dictionary<string, int>();

        const string SyncQuery = "SELECT item_tid, item_id FROM item";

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
                    if (int.TryParse(results.GetValue("item_tid", idx), out var tid))
                    {
                        // Ids differing only by case share one key; the last row read wins.
                        ItemMap[results.GetValue("item_id", idx).ToLower()] = tid;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Type_id for the provided item_id
        /// </summary>
        public static int GetTid(string itemId)
        {
            // Returns -1 for unknown ids; a null id throws.
            if (ItemMap.TryGetValue(itemId.ToLower(), out var tid))
            {
                return tid;
            }
            return -1;
        }
    }
}
