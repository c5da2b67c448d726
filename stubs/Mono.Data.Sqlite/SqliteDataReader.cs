// Stand-in for Mono.Data.Sqlite's SqliteDataReader: hands on to Microsoft.Data.Sqlite's
// SqliteDataReader. As Mono does, GetValue gives a column's value as the .NET type of the column's
// declared type (BOOLEAN -> bool, INTEGER -> long, INT -> int, REAL -> double, TEXT -> string, ...),
// where Microsoft.Data.Sqlite gives it by the stored value's storage class.
using System;
using System.Collections;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Reads the rows of a command's result forward, one at a time.
    /// </summary>
    public sealed class SqliteDataReader : DbDataReader
    {
        private readonly Microsoft.Data.Sqlite.SqliteDataReader Inner;

        internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader inner)
        {
            Inner = inner;
        }

        public override int Depth => Inner.Depth;
        public override int FieldCount => Inner.FieldCount;
        public override bool HasRows => Inner.HasRows;
        public override bool IsClosed => Inner.IsClosed;
        public override int RecordsAffected => Inner.RecordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read() => Inner.Read();
        public override bool NextResult() => Inner.NextResult();
        public override void Close() => Inner.Close();
        public override string GetName(int ordinal) => Inner.GetName(ordinal);
        public override int GetOrdinal(string name) => Inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => Inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => Inner.IsDBNull(ordinal);
        public override bool GetBoolean(int ordinal) => Inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => Inner.GetByte(ordinal);
        public override char GetChar(int ordinal) => Inner.GetChar(ordinal);
        public override DateTime GetDateTime(int ordinal) => Inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => Inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => Inner.GetDouble(ordinal);
        public override float GetFloat(int ordinal) => Inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => Inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => Inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => Inner.GetInt64(ordinal);
        public override string GetString(int ordinal) => Inner.GetString(ordinal);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return Inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return Inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override Type GetFieldType(int ordinal)
        {
            return DeclaredType(ordinal) ?? Inner.GetFieldType(ordinal);
        }

        /// <summary>
        /// A NULL gives DBNull; a declared type outside the list below gives the value as stored.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            if (Inner.IsDBNull(ordinal))
            {
                return DBNull.Value;
            }

            Type type = DeclaredType(ordinal);
            if (type == typeof(bool)) return Inner.GetBoolean(ordinal);
            if (type == typeof(long)) return Inner.GetInt64(ordinal);
            if (type == typeof(int)) return Inner.GetInt32(ordinal);
            if (type == typeof(double)) return Inner.GetDouble(ordinal);
            if (type == typeof(string)) return Inner.GetString(ordinal);
            return Inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int idx = 0; idx < count; idx++)
            {
                values[idx] = GetValue(idx);
            }
            return count;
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
        /// The .NET type of a declared column type, read from its first word ("VARCHAR(20)" is
        /// VARCHAR); null for a type this list lacks.
        /// </summary>
        private Type DeclaredType(int ordinal)
        {
            string declared = Inner.GetDataTypeName(ordinal) ?? string.Empty;
            int end = declared.IndexOfAny(new[] { '(', ' ' });
            switch ((end < 0 ? declared : declared.Substring(0, end)).ToUpperInvariant())
            {
                case "BIT":
                case "BOOL":
                case "BOOLEAN":
                    return typeof(bool);
                case "INTEGER":
                case "BIGINT":
                    return typeof(long);
                case "INT":
                    return typeof(int);
                case "REAL":
                case "FLOAT":
                case "DOUBLE":
                    return typeof(double);
                case "TEXT":
                case "VARCHAR":
                case "NVARCHAR":
                case "CHAR":
                case "NCHAR":
                    return typeof(string);
                default:
                    // A declared type this list lacks, such as DATETIME, lands here, so GetValue
                    // and GetFieldType give the value by its storage class (a date stored as text
                    // comes back a string); Mono instead converts a DATETIME column to DateTime.
                    return null;
            }
        }
    }
}
