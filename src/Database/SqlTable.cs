/*
 * Buffers the full result of an SQLite reader in memory as string columns, so results outlive the
 * reader and connection. The constructor reads the first row to create one SqlColumn per field,
 * then appends each later row by field ordinal. Callers then read cells as strings, read ranges or
 * whole rows, or map rows onto a model type whose property names match the column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace IXNOREN.Database
{
    /// <summary>
    /// Represents a single SQL table column.
    /// </summary>
    public sealed class SqlColumn
    {
        /// <summary>
        /// Ordinal position of the field in the reader, used to place values by position.
        /// </summary>
        public readonly int Index;
        public readonly string Name;
        public readonly string DataType;
        /// <summary>
        /// Each cell is stored as its ToString text, or null for a database NULL.
        /// </summary>
        public readonly List<string> Rows;

        public SqlColumn(int index, string name, string type, string value0)
        {
            Index = index;
            Name = name;
            DataType = type;
            Rows = new List<string> { value0 };
        }

        public SqlColumn(int index, string name, string type, List<string> values)
        {
            Index = index;
            Name = name;
            DataType = type;
            // The given list is kept as is and not copied.
            Rows = values;
        }
    }

    /// <summary>
    /// Represents the result of a SQL SELECT statement
    /// </summary>
    public sealed class SqlTable
    {
        public int RowCount { get; private set; }

        /// <summary>
        /// Keys are column names, with a numeric suffix added when names repeat.
        /// </summary>
        private Dictionary<string, SqlColumn> Columns = new Dictionary<string, SqlColumn>();

        /// <summary>
        /// A query with no rows adds no columns and leaves RowCount at 0, so every lookup then
        /// returns null, -1 or empty.
        /// </summary>
        public SqlTable(Mono.Data.Sqlite.SqliteDataReader dataReader)
        {
            using (dataReader)
            {
                if (dataReader == null)
                {
                    return;
                }
                AddFirstRow(dataReader);
                while (dataReader.Read())
                {
                    AddRow(dataReader);
                }
            }
        }

        public SqlTable(Dictionary<string, SqlColumn> columns)
        {
            RowCount = 0;
            Columns = columns;
            if (columns?.Keys.Count > 0)
            {
                // RowCount comes from the first key's column, so all columns are expected to hold
                // the same number of rows.
                RowCount = columns[columns.Keys.First()].Rows.Count;
            }
        }

        /// <summary>
        /// Returns whether a named column exists or not in the underlying data
        /// </summary>
        public bool HasColumn(string column)
        {
            return Columns.ContainsKey(column);
        }

        public string GetColumnType(string column)
        {
            if (!HasColumn(column))
            {
                return null;
            }
            return Columns[column].DataType;
        }

        public int GetColumnIndex(string column)
        {
            if (!HasColumn(column))
            {
                return -1;
            }
            return Columns[column].Index;
        }

        /// <summary>
        /// Returns the value of of the named column at the row index provided
        /// </summary>
        public string GetValue(string column, int index)
        {
            // Returns null both for a missing column or bad index and for a stored NULL, so
            // callers cannot tell these apart.
            if (!HasColumn(column) || index >= RowCount || index < 0)
            {
                return null;
            }

            return Columns[column].Rows[index];
        }

        /// <summary>
        /// Returns the values for a given starting index and the row count provided
        /// </summary>
        public List<string> GetValues(string column, int startIndex = 0, int rowCount = -1)
        {
            var values = new List<string>();

            if (!HasColumn(column) || startIndex >= RowCount || rowCount == 0)
            {
                return values;
            }

            // -1 means read to the end. With RowCount 5, start 1 and count 10, maxIndex clamps to
            // 5 and rows 1 to 4 are returned.
            int maxIndex = (rowCount == -1) ? RowCount : Math.Clamp(startIndex + rowCount, 0, RowCount);
            values.AddRange(Columns[column].Rows.GetRange(startIndex, maxIndex - startIndex));
            return values;
        }

        /// <summary>
        /// Returns the values for a given index
        /// </summary>
        public List<Tuple<string, string>> GetRow(int index)
        {
            // The list is pre-filled with nulls so each column can be written at its ordinal.
            // Unlike GetValue, index is not range-checked here.
            var row = new List<Tuple<string, string>>(new Tuple<string, string>[Columns.Count]);
            foreach (var kvp in Columns)
            {
                var column = kvp.Value;
                row[column.Index] = new Tuple<string, string>(column.Name, column.Rows[index]);
            }
            return row;
        }

        /// <summary>
        /// Deserializes rows into a collection of TRowType where the columns exist. All elements
        /// should be initialized with their default values and only data present in the table 
        /// should be deserialized.
        /// </summary>
        public IEnumerable<TRowType> DeserializePartialRows<TRowType>() where TRowType : new()
        {
            // Results are built lazily through Select, so rows are converted only when enumerated,
            // and each enumeration creates new objects. Properties with no matching column,
            // compared case-sensitively by name, keep their defaults.
            var rowProperties = typeof(TRowType).GetProperties().ToList();
            return Enumerable.Range(0, RowCount).Select((int rowIndex) =>
            {
                var rowObject = new TRowType();
                rowProperties.ForEach((PropertyInfo prop) =>
                {
                    if (HasColumn(prop.Name))
                    {
                        string strValue = GetValue(prop.Name, rowIndex);

                        try
                        {
                            if (strValue != null)
                            {
                                var underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);
                                // Guid is handled on its own because Convert.ChangeType does not
                                // convert strings to Guid.
                                if ((underlyingType ?? prop.PropertyType) == typeof(Guid))
                                {
                                    if (Guid.TryParse(strValue, out var guid))
                                    {
                                        prop.SetValue(rowObject, new Guid(strValue));
                                    }
                                    else
                                    {
                                        prop.SetValue(rowObject, null);
                                    }
                                }
                                else
                                {
                                    // Nullable types are unwrapped first, so "5" fills an int?
                                    // property as 5.
                                    prop.SetValue(rowObject, System.Convert.ChangeType(strValue, underlyingType ?? prop.PropertyType));
                                }
                            }
                            else
                            {
                                prop.SetValue(rowObject, null);
                            }
                        }
                        catch (System.Exception e)
                        {
                            Logger.CatchMessage(e, $"Failed to deserialize \"{strValue}\" to type {prop.PropertyType} for column {prop.Name}");
                            // The error is logged and then rethrown, so it surfaces to whoever
                            // enumerates the results.
                            throw;
                        }
                    }
                });
                return rowObject;
            });
        }

        private void AddFirstRow(SqliteDataReader reader)
        {
            if (reader.Read())
            {
                var dbRecord = (System.Data.IDataRecord)reader;
                for (int idx = 0; idx < dbRecord.FieldCount; idx++)
                {
                    string colName = dbRecord.GetName(idx);
                    string typeName = dbRecord.GetDataTypeName(idx);
                    string value = dbRecord.IsDBNull(idx) ? null : dbRecord.GetValue(idx).ToString();
                    string key = colName;
                    // Repeated names get suffixes, so "id", "id", "id" become keys "id", "id_1"
                    // and "id_2", while SqlColumn.Name keeps "id".
                    for (int n = 1; Columns.ContainsKey(key); n++)
                    {
                        key = $"{colName}_{n}";
                    }
                    Columns[key] = new SqlColumn(idx, colName, typeName, value);
                }

                RowCount = 1;
            }
        }

        private void AddRow(System.Data.IDataRecord record)
        {
            for (int idx = 0; idx < record.FieldCount; idx++)
            {
                // Assumes every later row has the same columns as the first row.
                Columns.Values.First(c => c.Index == idx).Rows.Add(record.IsDBNull(idx) ? null : record.GetValue(idx).ToString());
            }

            RowCount += 1;
        }
    }
}
