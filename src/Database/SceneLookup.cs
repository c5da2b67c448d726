using System.Collections.Generic;

namespace IXNOREN.Database
{
    /// <summary>
    /// Contains mapping of SceneId-SceneType_id that were synced from the database
    /// </summary>
    public static class SceneLookup
    {
        /// <summary>
        /// Keys are lower-cased scene ids; filled only by Sync, so lookups before sync return -1.
        /// </summary>
        static Dictionary<string, int> SceneMap { get; set; } = new Dictionary<string, int>();

        private const string SyncQuery = "SELECT scene_tid, scene_id FROM scene";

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
                    if (int.TryParse(results.GetValue("scene_tid", idx), out var tid))
                    {
                        // Ids differing only by case share one key; the last row read wins.
                        SceneMap[results.GetValue("scene_id", idx).ToLower()] = tid;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Type_id for the provided scene_id
        /// </summary>
        public static int GetTid(string sceneId)
        {
            // Returns -1 for unknown ids; a null id throws.
            if (SceneMap.TryGetValue(sceneId.ToLower(), out var tid))
            {
                return tid;
            }
            return -1;
        }
    }
}
