/*
 * Game-system entry point for the database. Creation and sync are triggered explicitly by callers
 * rather than from Initialize. Sync first inserts static ids into the lookup tables and then loads
 * the id-to-tid maps that the lookup classes serve. Each physics step drains the command pool, and
 * RunCommandsImmediate runs a given batch through a queue job that shares that same pool.
 */
using System.Diagnostics;

namespace IXNOREN.Database
{
    public sealed class DatabaseManager : IXNORENBehaviour, ISystemManager
    {
        public bool IsReady => true;

        #region ISystemManager implementation

        public bool Initialize()
        {
            return true;
        }

        public void PostInitialize()
        {
            return;
        }

        /// <summary>
        /// A failure is only logged; callers get no return value and continue.
        /// </summary>
        public void TriggerDatabaseCreation()
        {
            string databasePath = DatabaseContext.BuildDatabasePath();
            string connectionString = DatabaseContext.BuildConnectionString();

            if (!DatabaseCreator.CreateDatabase(databasePath, connectionString))
            {
                Logger.Error($"Failed to create new database at '{databasePath}'!");
                return;
            }
        }

        public void TriggerDatabaseSync()
        {
            Logger.Info("Beginning database sync ...");
            Stopwatch sw = Stopwatch.StartNew();

            // Runs before the lookup syncs, because those syncs read back the rows that
            // DatabaseSync inserts. If they ran first, newly added ids would have no tid.
            DatabaseSync.Sync(Systems.Saves.CurrentSlot);
            EntityLookup.Sync();
            ItemLookup.Sync();
            SceneLookup.Sync();

            sw.Stop();

            Logger.Info($"... Completed database sync in {sw.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Returns wheter database operations were properly shutdown
        /// </summary>
        public bool Shutdown()
        {
            return true;
        }

        #endregion

        /// <summary> Direct shortcut to DatabaseCommandPool instance </summary>
        public DatabaseCommandPool CommandPool { get; private set; } = new DatabaseCommandPool();

        /// <summary>
        /// Queued commands are processed before completed ones are handled, both in the same
        /// FixedUpdate.
        /// </summary>
        private void FixedUpdate()
        {
            CommandPool.ProcessCommands();
            CommandPool.ProcessCompletedCommands();
        }

        /// <summary>
        /// Runs the provided commands off the main thread. This will block the caller until they are completed!
        /// </summary>
        public void RunCommandsImmediate(params DatabaseCommandBase[] commands)
        {
            // The queue is built from a copy of the commands in the order they were passed, and
            // the job uses the manager's own pool.
            var job = new DatabaseCommandQueueJob()
            {
                CommandPool = CommandPool,
                CommandQueue = new System.Collections.Concurrent.ConcurrentQueue<DatabaseCommandBase>(commands)
            };

            // Passing CancellationToken.None means this run cannot be cancelled.
            job.Execute(System.Threading.CancellationToken.None);
        }
    }
}
