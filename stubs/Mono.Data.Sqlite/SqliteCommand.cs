// Stand-in for Mono.Data.Sqlite's SqliteCommand: Microsoft.Data.Sqlite's SqliteCommand with Mono's
// connection, transaction, parameter and reader types. As in Mono, a command runs inside the
// transaction pending on its connection whether or not it was given that transaction, and its text
// may hold many statements.
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// SQL text with its parameters, run on a SqliteConnection.
    /// </summary>
    public sealed class SqliteCommand : Microsoft.Data.Sqlite.SqliteCommand
    {
        private SqliteConnection MonoConnection;

        public SqliteCommand()
        {
        }

        public SqliteCommand(string commandText, SqliteConnection connection)
            : this(commandText, connection, null)
        {
        }

        public SqliteCommand(string commandText, SqliteConnection connection, SqliteTransaction transaction)
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
        }

        public new SqliteConnection Connection
        {
            get => MonoConnection;
            set
            {
                MonoConnection = value;
                base.Connection = value?.Inner;
            }
        }

        protected override DbConnection DbConnection
        {
            get => Connection;
            set => Connection = (SqliteConnection)value;
        }

        public new SqliteTransaction Transaction { get; set; }

        protected override DbTransaction DbTransaction
        {
            get => Transaction;
            set => Transaction = (SqliteTransaction)value;
        }

        public override SqliteParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        public override void Prepare()
        {
            JoinPendingTransaction();
            base.Prepare();
        }

        public override int ExecuteNonQuery()
        {
            JoinPendingTransaction();
            return base.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            JoinPendingTransaction();
            return base.ExecuteScalar();
        }

        public new SqliteDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            JoinPendingTransaction();
            return new SqliteDataReader(base.ExecuteReader(behavior));
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// Microsoft.Data.Sqlite refuses a command that lacks the connection's pending transaction;
        /// SQLite has one transaction per connection, and Mono runs every command in it.
        /// </summary>
        private void JoinPendingTransaction()
        {
            base.Transaction = MonoConnection?.PendingTransaction;
        }
    }
}
