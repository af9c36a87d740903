using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    /// <summary>Reads the rows of a driver's schema collection by column name, ignoring case.</summary>
    internal class SchemaReader {
        private DataTable table;
        /// <summary>
        /// A row of -1 is before the first row, and reads there give null until u() has returned
        /// true.
        /// </summary>
        private int row = -1;

        public SchemaReader(DataTable table) { this.table = table; }

        /// <summary>Moves to the next row.</summary>
        public bool u() { return table != null && ++row < table.Rows.Count; }

        public void K() { row = -1; }

        private object Value(string name) {
            int index = table.Columns.IndexOf(name);
            // An absent column, or a position off the rows, gives null. B then returns null and J
            // returns its default.
            if (index < 0 || row < 0 || row >= table.Rows.Count) {
                return null;
            }
            object value = table.Rows[row][index];
            return value is DBNull ? null : value;
        }

        public string B(string name) { object value = Value(name); return value == null ? null : Convert.ToString(value); }

        public string e(string name, string defaultValue) { return B(name) ?? defaultValue; }

        /// <summary>
        /// A value that is not numeric text makes Convert.ToInt32 throw instead of falling back to
        /// the default.
        /// </summary>
        public int J(string name, int defaultValue) { object value = Value(name); return value == null ? defaultValue : Convert.ToInt32(value); }

        public int F(string name) { return J(name, 0); }

        /// <summary>A flag column: true for true, a non-zero number or YES.</summary>
        public bool S(string name) {
            object value = Value(name);
            if (value == null) return false;
            if (value is bool) return (bool)value;
            string text = Convert.ToString(value);
            long number;
            // "1" and "-1" give true and "0" gives false. Any non-numeric text goes to
            // StringUtil.parseBoolean with a default of false.
            return long.TryParse(text, out number) ? number != 0 : StringUtil.parseBoolean(text, false);
        }
    }

    /// <summary>Finds result columns by name.</summary>
    internal class MetadataReader {
        private ColumnInfo[] columns;

        public MetadataReader(ColumnInfo[] columns) { this.columns = columns ?? new ColumnInfo[0]; }

        /// <summary>The index of the column of that name (ignoring case), or -1.</summary>
        public int o(string name, string table) {
            for (int n = 0; n < columns.Length; n++) {
                // A null table matches any table, and the first match in column order wins.
                if (StringUtil.lu(columns[n].GetColumnAlias(), name) && (table == null || StringUtil.lu(columns[n].GetTableName(), table))) {
                    return n;
                }
            }
            return -1;
        }
    }

    internal class SchemaOptions {
        public bool SupportsCatalogs;
        public bool SupportsSchemas;

        public SchemaOptions(bool supportsCatalogs, bool supportsSchemas) {
            SupportsCatalogs = supportsCatalogs;
            SupportsSchemas = supportsSchemas;
        }
    }

    /// <summary>Extra information of a column, by name.</summary>
    internal class ConnectionProperties : Dictionary<string, string> {
        /// <summary>
        /// Keys compare ordinally and ignore case, so "Size" and "SIZE" are the same entry.
        /// </summary>
        public ConnectionProperties() : base(StringComparer.OrdinalIgnoreCase) { }
        public void J(string key, string value) { this[key] = value; }
    }

    internal static class TypeMapper {
        /// <summary>The precision of a column of the DbType code with that length.</summary>
        public static int o(int dataType, int length) {
            // Fixed-width types get their digit count; everything else keeps its length. Int32
            // gives 10, and a string of length 50 gives 50.
            switch ((DbType)dataType) {
                case DbType.Boolean: return 1;
                case DbType.Int16: return 5;
                case DbType.Int32: return 10;
                case DbType.Int64: return 19;
                case DbType.Double: return 15;
                case DbType.DateTime: return 23;
                default: return length;
            }
        }
    }

    internal static class TypeNameResolver {
        /// <summary>The type name of a DbType code.</summary>
        public static string o(int dataType) {
            // A code not defined in DbType gives "string". (int)DbType.Int64 gives "int64".
            return Enum.IsDefined(typeof(DbType), dataType) ? ((DbType)dataType).ToString().ToLower() : "string";
        }
    }

    /// <summary>A reader that tells the store's declared type name of a column.</summary>
    internal interface TypeNameReader {
        string GetDataTypeName(int ordinal);
    }

    /// <summary>A value handed to a store as given, e.g. a date the store converts to its time zone.</summary>
    internal class WrappedValue {
        private object value;

        public WrappedValue(object value) { this.value = value; }

        public WrappedValue u() { return this; }

        public object AB() { return value; }
    }

    internal class ExecutionOptions {
        public bool Q;
    }

    /// <summary>What a sync does to the cache table: drop it first (u), empty it first (K); D rows a transaction.</summary>
    internal class QueryOptions {
        public int D;
        private int dropOptions;
        private int truncateOptions;

        public QueryOptions(int dropOptions, int truncateOptions) {
            this.dropOptions = dropOptions;
            this.truncateOptions = truncateOptions;
        }

        /// <summary>
        /// Both sets of options are bit masks. With dropOptions 3, u(2) is true and u(4) is false.
        /// </summary>
        public bool u(int option) { return (dropOptions & option) != 0; }

        public bool K(int option) { return (truncateOptions & option) != 0; }

        /// <summary>
        /// This is a shallow copy, with D copied along with the two masks.
        /// </summary>
        public QueryOptions e() { return (QueryOptions)MemberwiseClone(); }
    }

    internal class SyncResult {
        public int RowsAffected;
        public bool Created;
        public bool Truncated;
    }

    internal interface ISynchronizer {
        SyncResult SynchronizeTable(IResultSet resultSet, SqlTable table, QueryOptions options);
    }

    internal class ExcelException : Exception {
        public ExcelException(string source, string message) : base(message) { Source = source; }
        public ExcelException(string source, string message, Exception inner) : base(message, inner) { Source = source; }
    }

    internal static class ExceptionFactory {
        public static Exception Create(string source, string format, object[] args) {
            return new ExcelException(source, string.Format(format, args));
        }
    }

    internal static class MessageFormatter {
        public static Exception CreateException(string kind, string format, object[] args) {
            return new ExcelException(kind, string.Format(format, args));
        }

        public static string L(string format, object[] args) { return string.Format(format, args); }

        public static Exception y(string kind, string format, object[] args) {
            return CreateException(kind, format, args);
        }
    }

    internal class DatabaseFile {
        private string path;

        public DatabaseFile(string path) { this.path = path; }

        /// <summary>Whether the file exists (an in-memory database always does).</summary>
        public bool Q() { return path == ":memory:" || System.IO.File.Exists(path); }
    }

    internal class SqlTextBuilder {
        private StringBuilder text = new StringBuilder();

        public SqlTextBuilder Append(string value) { text.Append(value); return this; }

        public SqlTextBuilder AV(string value) { return Append(value); }

        public SqlTextBuilder AV(char value) { text.Append(value); return this; }

        public int y() { return text.Length; }

        /// <summary>Inserts a text at a position.</summary>
        public SqlTextBuilder d(int index, string value) { text.Insert(index, value); return this; }

        public override string ToString() { return text.ToString(); }
    }

    /// <summary>A result read into memory: its columns, rows and the count a statement touched.</summary>
    internal class RowsResultSet : IResultSet {
        private ColumnInfo[] columns;
        private List<object[]> rows;
        private int rowsAffected;
        private int position = -1;

        public RowsResultSet(ColumnInfo[] columns, List<object[]> rows, int rowsAffected) {
            this.columns = columns;
            this.rows = rows;
            this.rowsAffected = rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher) { }
        public bool Previous() { return --position >= 0; }
        public bool Next() { return ++position < rows.Count; }
        /// <summary>
        /// position is set even when row is out of range. The return value says whether it points
        /// at a row.
        /// </summary>
        public bool Absolute(int row) { position = row; return row >= 0 && row < rows.Count; }
        public void Close() { }
        public ColumnInfo[] GetMetadata() { return columns; }
        public object GetValue(int columnIndex) { return rows[position][columnIndex]; }

        public object GetValue(int columnIndex, int sqlType) {
            object value = GetValue(columnIndex);
            // Only a String request converts the value, so 42 becomes "42". Null stays null.
            return value == null || sqlType != (int)DbType.String ? value : Convert.ToString(value);
        }

        public int GetColumnCount() { return columns.Length; }
        public int GetRowsAffected() { return rowsAffected; }
    }
}
