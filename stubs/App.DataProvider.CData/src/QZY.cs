// Stand-in: the embedded SQLite connection the cache stores load by type name. It hands every call on to
// Mono.Data.Sqlite (Mono's ADO.NET SQLite provider over the system libsqlite3). A "file:" data source
// names a file path (or :memory:). Its "Columns" schema collection gives the PRAGMA table_info rows.
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

[assembly: AssemblyVersion("18.0.0.40")]

namespace App.DataProvider.CData
{
	public sealed class QZY : DbConnection
	{
		private readonly Mono.Data.Sqlite.SqliteConnection inner = new Mono.Data.Sqlite.SqliteConnection();

		public override string ConnectionString
		{
			get { return inner.ConnectionString; }
			set
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = value ?? "";
				object source;
				if (builder.TryGetValue("data source", out source) && Convert.ToString(source).StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					builder["data source"] = Convert.ToString(source).Substring(5);
				}
				inner.ConnectionString = builder.ConnectionString;
			}
		}

		public override string Database { get { return inner.Database; } }
		public override string DataSource { get { return inner.DataSource; } }
		public override string ServerVersion { get { return inner.ServerVersion; } }
		public override ConnectionState State { get { return inner.State; } }
		public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
		public override void Open() { inner.Open(); }
		public override void Close() { inner.Close(); }
		public override DataTable GetSchema(string collectionName) { return inner.GetSchema(collectionName); }
		/// <summary>The "Columns" collection (restricted by table, or by catalog, schema and table) is the table's PRAGMA table_info rows (cid, name, type, notnull, dflt_value, pk).</summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			if (string.Equals(collectionName, "Columns", StringComparison.OrdinalIgnoreCase) && restrictionValues != null && restrictionValues.Length > 0)
			{
				DataTable table = new DataTable("Columns");
				using (DbCommand command = inner.CreateCommand())
				{
					command.CommandText = "PRAGMA table_info([" + ((restrictionValues.Length > 2 ? restrictionValues[2] : restrictionValues[0]) ?? "").Replace("]", "]]") + "])";
					using (IDataReader reader = command.ExecuteReader())
					{
						table.Load(reader);
					}
				}
				return table;
			}
			return inner.GetSchema(collectionName, restrictionValues);
		}
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(isolationLevel); }
		protected override DbCommand CreateDbCommand() { return inner.CreateCommand(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
