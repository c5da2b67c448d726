using System;
using IXNOREN.World;
using static IXNOREN.Database.DatabaseCommandBase;

namespace IXNOREN.Database {
	/// <summary>
	/// Base of every database command; subclasses either build a query string or run their own
	/// command.
	/// </summary>
	public abstract class DatabaseCommandBase {
		public enum DatabaseCommandType {
			Custom, // This command type may not provide an agreeable command in its CreateQuery(), and may still want to use special execution logic.
			Insert,
			Update,
			Delete
		}

		public abstract DatabaseCommandType CommandType { get; }
		public abstract bool RunsOwnCommand { get; } // If true, CreateQuery() will not be called after EnqueueCommand() in DatabaseManager.
		public abstract bool StoreResults { get; } // If true, this command will store the resulting SqlTable. Access it via Results.
		public bool HasRun { get; set; }
		public bool HasFailed { get; set; }
		public SqlTable Results { get; set; }
		public Action<DatabaseCommandBase> OnCompletedCallback { get; set; }
		// Creates the command for the DatabaseContext to execute.
		public virtual string CreateQuery() {
			return null;
		}

		// Runs whatever is needed when this is enqueued via EnqueueCommand(). Does nothing by default.
		// This can be used for custom commands that, for example, need to serialize certain aspects of their custom class to send via
		// data in the command.
		public virtual void RunCommand(DatabaseContext context) {
			
		}
	}
}
