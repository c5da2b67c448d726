/*
 * Opens and wraps one SQLite connection to the save database for each instance. The constructor
 * builds the connection string from the save directory and opens the connection at once, so a
 * context is usable as soon as it exists; callers then run raw SQL through ExecuteNonQuery or
 * ExecuteReader, which buffers the results into an SqlTable. Dispose closes the connection, so
 * contexts are meant to live inside a using block.
 */
using System.Data;
using Mono.Data.Sqlite;
using System.IO;

namespace IXNOREN.Database
{
    public sealed class DatabaseContext : System.IDisposable
    {
        private const string DatabaseName = "IXNOREN.db";
        private const string ConnectionString = "Data Source={0}; Version=3;";

        /// <summary>
        /// The null-conditional makes this false both before a connection exists and after it has
        /// been closed.
        /// </summary>
        public bool Connected => DbConnection?.State == ConnectionState.Open;
        public SqliteConnection DbConnection { get; private set; }

        public DatabaseContext()
        {
            InitializeConnection();
        }

        /// <summary>
        /// Closes only an open connection, so calling Dispose twice does nothing the second time.
        /// </summary>
        public void Dispose()
        {
            if (Connected)
            {
                DbConnection.Close();
            }
        }

        /// <summary>
        /// Wrapper for 'SqliteCommand.ExecuteNonQuery'
        /// </summary>
        public void ExecuteNonQuery(string sql)
        {
            var command = new SqliteCommand(sql, DbConnection);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Wrapper for 'SqliteCommand.ExecuteReader'
        /// </summary>
        public SqlTable ExecuteReader(string sql)
        {
            var command = new SqliteCommand(sql, DbConnection);
            return ExecuteReader(command);
        }

        /// <summary>
        /// Wrapper for 'SqliteCommand.ExecuteReader'
        /// </summary>
        public SqlTable ExecuteReader(SqliteCommand command)
        {
            return new SqlTable(command.ExecuteReader());
        }

        private void InitializeConnection()
        {
            string connectionString = BuildConnectionString();
            DbConnection = new SqliteConnection(connectionString);
            // The connection is opened in the constructor.
            DbConnection.Open();
        }

        public static string BuildDatabasePath()
        {
            string databaseDir = GameManager.Instance.Saves.GetSaveDirectory();
            return Path.Combine(databaseDir, DatabaseName);
        }

        /// <summary>
        /// With no path given, the save-directory path is used. For a path "S/IXNOREN.db" the
        /// result is "Data Source=S/IXNOREN.db; Version=3;".
        /// </summary>
        public static string BuildConnectionString(string databasePath = null)
        {
            databasePath = databasePath ?? BuildDatabasePath();

            return string.Format(
                ConnectionString, 
                databasePath
            );
        }
    }
}
