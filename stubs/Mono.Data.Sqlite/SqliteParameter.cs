// Stand-in for Mono.Data.Sqlite's SqliteParameter: hands on to Microsoft.Data.Sqlite's
// SqliteParameter, which binds the value by its .NET type. As in Mono, a null value binds as NULL.
namespace Mono.Data.Sqlite
{
    /// <summary>
    /// A named value bound to a command's SQL (e.g. "@id").
    /// </summary>
    public sealed class SqliteParameter : Microsoft.Data.Sqlite.SqliteParameter
    {
        public override object Value
        {
            get => base.Value;
            set => base.Value = value ?? System.DBNull.Value;
        }
    }
}
