using Mono.Data.Sqlite;

namespace IXNOREN.Database
{
    /// <summary>
    /// Helpers that create a named parameter and attach it to the command in one call.
    /// </summary>
    public static class SqliteCommandExtension
    {
        /// <summary>
        /// Creates a new SqliteParameter for the SqliteCommand
        /// </summary>
        public static SqliteParameter CreateAndAddParameter(this SqliteCommand command, string name)
        {
            var param = command.CreateParameter();
            param.ParameterName = name;
            command.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Creates a new SqliteParameter for the SqliteCommand
        /// </summary>
        public static SqliteParameter CreateAndAddParameter(this SqliteCommand command, string name, object value)
        {
            // Sets the value after the parameter is added to the command, so the value is present
            // when the command runs.
            var param = CreateAndAddParameter(command, name);
            param.Value = value;
            return param;
        }
    }
}
