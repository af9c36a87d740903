using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvdeFen.Sql;
using App.DataProvider.EvdeFen;

namespace AppDataProviderEvdeFen.Tests {
    /// <summary>The provider connection the cache stores read their properties and logger from.</summary>
    internal sealed class TestConnection : IDataConnection, ILogger {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Messages = new List<string>();

        public TestConnection(params string[] pairs) {
            for (int n = 0; n + 1 < pairs.Length; n += 2) properties[pairs[n]] = pairs[n + 1];
        }

        public string GetConnectionProperty(string name) { string v; return properties.TryGetValue(name, out v) ? v : null; }
        public void SetConnectionProperty(string name, string value) { properties[name] = value; }
        public string GetCatalogName() { return null; }
        public string GetSchemaName() { return null; }
        public TableInfo[] GetTables(string c, string s, string t) { return new TableInfo[0]; }
        public TableInfo[] GetViews(string c, string s, string t) { return new TableInfo[0]; }
        public ColumnInfo[] GetColumns(string c, string s, string t) { return new ColumnInfo[0]; }
        public SpInfo[] GetProcedures(string c, string s, string p) { return new SpInfo[0]; }
        public SpParameterInfo[] GetProcedureParameters(string c, string s, string p) { return new SpParameterInfo[0]; }
        public void RegisterFunction(IFunction function) { }
        public IFunction ResolveFunction(string name) { return null; }
        public IFunctionResolver GetFunctionResolver() { return null; }
        public ILogger GetLogger() { return this; }
        public void Log(int level, string category, string message) { Messages.Add(message); }
        public void Log(int level, string category, string message, string[] arguments) { Messages.Add(arguments == null ? message : string.Format(message, arguments)); }
    }

    internal static class Rows {
        /// <summary>A result of (Id int key, Name string, ...) rows, as a query hands it to the cache.</summary>
        public static IResultSet Of(string[] names, DbType[] types, params object[][] rows) {
            ColumnInfo[] columns = new ColumnInfo[names.Length];
            for (int n = 0; n < names.Length; n++) {
                columns[n] = new ColumnInfo(n, names[n], null, null, "src", null, names[n], null, (int)types[n], types[n] == DbType.String ? 50 : 0, 0, 0,
                    types[n].ToString(), false, false, false, n != 0, false, n == 0, false, null, null, null);
            }
            return new RowsResultSet(columns, new List<object[]>(rows), -1);
        }

        public static List<object[]> Read(BaseProvider provider, string sql) {
            IResultSet rs = provider.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), new QueryParameterCollection(), 0);
            List<object[]> rows = new List<object[]>();
            while (rs.Next()) {
                object[] row = new object[rs.GetColumnCount()];
                for (int n = 0; n < row.Length; n++) row[n] = rs.GetValue(n);
                rows.Add(row);
            }
            rs.Close();
            return rows;
        }
    }
}
