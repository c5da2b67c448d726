/*
 * Creates the SQLite database file once by running a setup script stored as a Unity text resource.
 * It validates its inputs, returns true early if the file already exists, and otherwise opens a
 * temporary connection and runs the whole script in one command. It returns false and logs if
 * input is empty or the resource is missing.
 */
using System.IO;
using System.Diagnostics;
using Mono.Data.Sqlite;

namespace IXNOREN.Database
{
    public static class DatabaseCreator
    {
        private const string DatabaseSetupResource = "Text/DatabaseSetup";

        /// <summary>
        /// Creates a new database at the provided path with the tables specified in DatabaseSetup
        /// </summary>
        public static bool CreateDatabase(string databasePath, string connectionString)
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                Logger.Error($"Failed to create database: Empty database path supplied.");
                return false;
            }

            if (string.IsNullOrEmpty(connectionString))
            {
                Logger.Error($"Failed to create database at '{databasePath}': Empty connection string supplied.");
                return false;
            }

            // If the file already exists, the script is not run, so the schema is never re-applied
            // or upgraded here.
            if (File.Exists(databasePath))
            {
                return true;
            }

            Logger.Info("Beginning database creation ...");
            Stopwatch sw = Stopwatch.StartNew();

            // Resources.Load resolves the path relative to a Resources folder and returns null
            // when no asset is found.
            var dataFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(DatabaseSetupResource);
            if (dataFile == null)
            {
                Logger.Error($"Failed to load database setup commands at '{DatabaseSetupResource}'");
                return false;
            }

            var dbCreateCommands = dataFile.text;

            // Create the database
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                // The whole script text is passed as a single command, so all of its statements
                // run in one ExecuteNonQuery call.
                var command = new SqliteCommand(dbCreateCommands, connection);
                command.ExecuteNonQuery();
            }

            sw.Stop();

            Logger.Info($"... Completed database creation in {sw.ElapsedMilliseconds}ms");
            return true;
        }
    }
}
