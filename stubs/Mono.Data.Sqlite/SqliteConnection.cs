// Stand-in for Mono.Data.Sqlite's SqliteConnection: hands on to Microsoft.Data.Sqlite's
// SqliteConnection. It takes Mono's connection string ("Data Source=...; Version=3;"), and like Mono
// it does not pool connections unless the string asks for it, so Close releases the file.
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// A connection to one SQLite database file; commands made on it run inside the transaction
    /// begun on it, if one is pending.
    /// </summary>
    public class SqliteConnection : DbConnection
    {
        internal readonly Microsoft.Data.Sqlite.SqliteConnection Inner = new Microsoft.Data.Sqlite.SqliteConnection();
        private string MonoConnectionString = string.Empty;
        private SqliteTransaction LastTransaction;

        public SqliteConnection()
        {
        }

        public SqliteConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Gives back the string as it was set; Microsoft.Data.Sqlite gets it translated.
        /// </summary>
        public override string ConnectionString
        {
            get => MonoConnectionString;
            set
            {
                Inner.ConnectionString = ToMicrosoftConnectionString(value);
                MonoConnectionString = value ?? string.Empty;
            }
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        /// <summary>
        /// The transaction begun on this connection while it is neither committed nor rolled back,
        /// else null.
        /// </summary>
        internal Microsoft.Data.Sqlite.SqliteTransaction PendingTransaction =>
            LastTransaction?.Inner.Connection != null ? LastTransaction.Inner : null;

        public override void Open()
        {
            Inner.Open();
        }

        public override void Close()
        {
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public new SqliteTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.Unspecified);
        }

        public new SqliteTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            LastTransaction = new SqliteTransaction(this, Inner.BeginTransaction(isolationLevel));
            return LastTransaction;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        public new SqliteCommand CreateCommand()
        {
            return new SqliteCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Mono's keywords that Microsoft.Data.Sqlite lacks: "Version" (3, the only SQLite version
        /// either speaks) is dropped; "Pooling" defaults to False as in Mono. The other keywords
        /// pass on as they are.
        /// </summary>
        private static string ToMicrosoftConnectionString(string connectionString)
        {
            var mono = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            var microsoft = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { Pooling = false };
            foreach (string key in mono.Keys)
            {
                if (!string.Equals(key, "Version", System.StringComparison.OrdinalIgnoreCase))
                {
                    microsoft[key] = mono[key];
                }
            }
            return microsoft.ConnectionString;
        }
    }
}
