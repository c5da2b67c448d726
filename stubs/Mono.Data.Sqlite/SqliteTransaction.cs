// Stand-in for Mono.Data.Sqlite's SqliteTransaction: hands on to Microsoft.Data.Sqlite's
// SqliteTransaction.
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// A transaction begun with SqliteConnection.BeginTransaction; disposing it uncommitted rolls
    /// it back.
    /// </summary>
    public sealed class SqliteTransaction : DbTransaction
    {
        internal readonly Microsoft.Data.Sqlite.SqliteTransaction Inner;
        private readonly SqliteConnection Owner;

        internal SqliteTransaction(SqliteConnection connection, Microsoft.Data.Sqlite.SqliteTransaction inner)
        {
            Owner = connection;
            Inner = inner;
        }

        /// <summary>
        /// Null once the transaction is committed or rolled back.
        /// </summary>
        public new SqliteConnection Connection => Inner.Connection != null ? Owner : null;
        protected override DbConnection DbConnection => Connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
