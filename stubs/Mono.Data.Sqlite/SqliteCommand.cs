// Stand-in for Mono.Data.Sqlite's SqliteCommand: hands on to Microsoft.Data.Sqlite's SqliteCommand.
// As in Mono, a command runs inside the transaction pending on its connection whether or not it
// was given that transaction, and its text may hold many statements.
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// SQL text with its parameters, run on a SqliteConnection.
    /// </summary>
    public sealed class SqliteCommand : DbCommand
    {
        private readonly Microsoft.Data.Sqlite.SqliteCommand Inner = new Microsoft.Data.Sqlite.SqliteCommand();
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

        public override string CommandText
        {
            get => Inner.CommandText;
            set => Inner.CommandText = value;
        }

        public override int CommandTimeout
        {
            get => Inner.CommandTimeout;
            set => Inner.CommandTimeout = value;
        }

        public override CommandType CommandType
        {
            get => Inner.CommandType;
            set => Inner.CommandType = value;
        }

        public override bool DesignTimeVisible
        {
            get => Inner.DesignTimeVisible;
            set => Inner.DesignTimeVisible = value;
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get => Inner.UpdatedRowSource;
            set => Inner.UpdatedRowSource = value;
        }

        public new SqliteConnection Connection
        {
            get => MonoConnection;
            set
            {
                MonoConnection = value;
                Inner.Connection = value?.Inner;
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

        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;

        public new SqliteParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        public override void Cancel()
        {
            Inner.Cancel();
        }

        public override void Prepare()
        {
            JoinPendingTransaction();
            Inner.Prepare();
        }

        public override int ExecuteNonQuery()
        {
            JoinPendingTransaction();
            return Inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            JoinPendingTransaction();
            return Inner.ExecuteScalar();
        }

        public new SqliteDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            JoinPendingTransaction();
            return new SqliteDataReader(Inner.ExecuteReader(behavior));
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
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
        /// Microsoft.Data.Sqlite refuses a command that lacks the connection's pending transaction;
        /// SQLite has one transaction per connection, and Mono runs every command in it.
        /// </summary>
        private void JoinPendingTransaction()
        {
            Inner.Transaction = MonoConnection?.PendingTransaction;
        }
    }
}
