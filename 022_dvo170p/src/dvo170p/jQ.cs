using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using EvdeFen.Sql;

namespace dvo170p
{
	/// <summary>
	/// The statement an operation handler works on (YQN.bow): the parsed SQL, or for a stored
	/// procedure call its name.
	/// </summary>
	internal sealed class YQt
	{
		private readonly SqlParser parser;
		private readonly string procedure;

		public YQt(SqlParser parser, string procedure)
		{
			this.parser = parser;
			this.procedure = procedure;
		}

		/// <summary>
		/// A procedure call has a name and may have no parser, so nothing here may touch the
		/// parser.
		/// </summary>
		public bool IsStoredProcedure() { return procedure != null; }
		/// <summary>The EXEC statement of a procedure call; calls come by name, so there is none.</summary>
		public SqlStatement GetExec() { return null; }
		public string GetOriginal() { return procedure ?? parser.GetOriginal(); }
		public SqlStatement GetStatement() { return parser.GetStatement(); }
		/// <summary>
		/// Procedure calls report UNKNOWN instead of asking the parser.
		/// </summary>
		public EvdeFen.Sql.StatementType GetStatementType() { return procedure != null ? EvdeFen.Sql.StatementType.UNKNOWN : parser.GetStatementType(); }
	}

	/// <summary>The columns of a table for the GET handler: name (L), count (D) and extra attributes such as other:xPath (BW).</summary>
	internal sealed class gY
	{
		private readonly ColumnInfo[] columns;
		public gY(ColumnInfo[] columns) { this.columns = columns; }
		public int D() { return columns.Length; }
		public string L(int index) { return columns[index].GetColumnName(); }
		public string BW(int index, string attribute) { return columns[index].GetExtraInfo(attribute); }
	}

	/// <summary>Rows held in memory, typed by their columns.</summary>
	internal sealed class RowResultSet : ISPResultSet
	{
		internal readonly ColumnInfo[] columns;
		internal readonly List<object[]> rows;
		private readonly int affected;
		private int position = -1;

		public RowResultSet(ColumnInfo[] columns, List<object[]> rows, int affected)
		{
			this.columns = columns;
			this.rows = rows;
			this.affected = affected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) { }
		public bool Previous() { return --position >= 0; }
		/// <summary>
		/// The position starts at -1, so the first Next() moves to row 0 and is false for an empty
		/// set.
		/// </summary>
		public bool Next() { return ++position < rows.Count; }
		public bool Absolute(int row)
		{
			position = row;
			return row >= 0 && row < rows.Count;
		}
		/// <summary>
		/// Moving past the end makes any later Next() return false.
		/// </summary>
		public void Close() { position = rows.Count; }
		public ColumnInfo[] GetMetadata() { return columns; }
		/// <summary>
		/// This is only valid after Next() or Absolute() returned true.
		/// </summary>
		public object GetValue(int columnIndex) { return rows[position][columnIndex]; }
		public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
		public int GetColumnCount() { return columns.Length; }
		public int GetRowsAffected() { return affected; }
		public object GetOutputValue(string parameterName, int sqlType) { return null; }
	}

	/// <summary>
	/// The provider's data access root: it runs the operations of the registry YQd.x for the
	/// connection (tables, columns, rows, test, schema creation) and reads the schema files
	/// (.rsd tables, .rsb procedures) in Location. SELECT returns the whole table; the query layer
	/// (gb) filters, sorts and limits it.
	/// </summary>
	internal class jQ : IDataAccess
	{
		/// <summary>
		/// Operations are registered as this prefix plus the name. For example,
		/// "MELMETRO.XMLPROVIDEROPS.GET".
		/// </summary>
		internal const string Prefix = "MELMETRO.XMLPROVIDEROPS.";
		private vg connection;
		private readonly IDataAccess next;

		public jQ(IDataAccess next) { this.next = next; }

		public void SetConnection(IDataConnection connection) { this.connection = (vg)connection; }
		public DbOption GetDbOption() { return YQd.i.Build(); }
		public bool GetAutoCommit() { return true; }
		public void SetAutoCommit(bool autoCommit) { }
		public void BeginTransaction() { }
		public void CommitTransaction() { }
		public void RollbackTransaction() { }
		public int GetIsolationLevel() { return (int)IsolationLevel.Unspecified; }
		public void SetIsolationLevel(int isolationLevel) { }
		public string[] GetCatalogs() { return new string[] { "EvdeFen" }; }
		public SchemaInfo[] GetSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo("EvdeFen", "XML", null) }; }
		public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return new IndexInfo[0]; }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
		public IResultSet PrepareQuery(SQLQuery query) { return ExecuteQuery(query, null, 0); }
		/// <summary>With GenerateSchemaFiles=OnStart, writes the schema file of the URI/XPath table into Location.</summary>
		public void Connect()
		{
			if (PAM.I(connection.GetConnectionProperty("GenerateSchemaFiles"), "OnStart"))
				Generate("XMLData");
		}

		/// <summary>Writes a table's schema file (CreateSchema) when Location, URI and XPath are set.</summary>
		private void Generate(string table)
		{
			// No schema file is written unless Location, URI and XPath are all set.
			if (oU.Pd(Location()) || oU.Pd(connection.GetConnectionProperty("URI")) || oU.Pd(connection.GetConnectionProperty("XPath")))
				return;
			PNk input = connection.Input();
			input.Qm("TableName", table);
			Run("CREATESCHEMA", input, new YQt(null, "CreateSchema"));
		}
		public IDataAccess GetNext() { return next; }

		public void TestConnection() { Run("TESTCONNECTION", connection.Input(), null); }

		public void Disconnect() { Run("DISCONNECT", connection.Input(), null); }

		/// <summary>Runs a registered operation and returns the rows it pushes.</summary>
		internal List<PNk> Run(string name, PNk input, YQt statement)
		{
			Type type = YQd.x.R(Prefix + name);
			PvS context = new PvS(input);
			context.connection = connection;
			context.statement = statement;
			// Each call runs a new instance of the operation type, created through its
			// parameterless constructor.
			PvS.Run((PN)Activator.CreateInstance(type), context);
			// Outputs an operation set without pushing them come back as its one row.
			if (context.output.names.Count > 0)
				context.lJ();
			return context.results;
		}

		private string Location() { return connection.GetConnectionProperty("Location"); }

		private string SchemaFile(string name, string extension)
		{
			string location = Location();
			// A missing Location, name or directory gives no schema file. Otherwise the first file
			// whose name matches wins.
			if (oU.Pd(location) || oU.Pd(name) || !Directory.Exists(location))
				return null;
			foreach (string file in Directory.GetFiles(location, "*" + extension))
			{
				if (PAM.I(Path.GetFileNameWithoutExtension(file), name))
					return file;
			}
			return null;
		}

		/// <summary>The tables the registry reports, then one per .rsd file in Location, limited by the Tables property.</summary>
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			List<string> names = new List<string>();
			foreach (PNk row in Run("SYSTABLES", connection.Input(), null))
				names.Add(row.lg("tablename"));
			string location = Location();
			if (!oU.Pd(location) && Directory.Exists(location))
			{
				foreach (string file in Directory.GetFiles(location, "*.rsd"))
					names.Add(Path.GetFileNameWithoutExtension(file));
			}
			string[] allowed = oU.L(connection.GetConnectionProperty("Tables"), true, ",");
			List<TableInfo> tables = new List<TableInfo>();
			foreach (string name in names)
			{
				// Registry names come before .rsd files, and a repeated name keeps its first
				// entry. An empty Tables list allows every table.
				if ((allowed.Length == 0 || oU.ne(name, allowed)) && (oU.Pd(tableName) || PAM.I(tableName, name)) && !tables.Exists(t => PAM.I(t.GetTableName(), name)))
					tables.Add(new TableInfo("EvdeFen", "XML", name, "TABLE", null, null, false, null));
			}
			return tables.ToArray();
		}

		/// <summary>A .rsd table's columns come from its rsb:info; XMLData's are scanned from the document.</summary>
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			List<ColumnInfo> columns = new List<ColumnInfo>();
			string script = SchemaFile(tableName, ".rsd");
			if (script != null)
			{
				foreach (PNk attr in PdR.Load(script).Info())
				{
					// Only rsb:info attributes of type output become columns.
					if (attr.lg("info:type") == "output")
						columns.Add(Column(columns.Count, tableName, attr.lg("name"), attr.lg("xs:type"), oU.nQ(attr.lg("readonly"), false), attr.lg("desc"), attr));
				}
				return columns.ToArray();
			}
			PNk input = connection.Input();
			input.Qm("TableName", tableName);
			foreach (PNk row in Run("SYSTABLECOLUMNS", input, null))
				columns.Add(Column(columns.Count, tableName, row.lg("ColumnName"), row.lg("SystemDataType"), oU.nQ(row.lg("IsReadOnly"), false), row.lg("Description"), row));
			return columns.ToArray();
		}

		/// <summary>A column whose extra info holds the item's other:* attributes (other:xPath, other:valueFormat).</summary>
		private static ColumnInfo Column(int ordinal, string table, string name, string type, bool readOnly, string description, PNk item)
		{
			Dictionary<string, string> extra = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			PCk names = item.Qr("other:*", true);
			for (int i = 0; i < names.o(); i++)
				extra[(string)names.j(i)] = item.lg((string)names.j(i));
			DbType dbType = RN.T(type);
			// String columns report a size of 2000; all other types report 0.
			return new ColumnInfo(ordinal, table + "." + name, "EvdeFen", "XML", table, name, (int)dbType, dbType == DbType.String ? 2000 : 0, 0, 0,
				oU.nF(type, "string"), false, false, false, true, readOnly, false, false, description, null, extra);
		}

		/// <summary>The .rsb scripts in Location and the CreateSchema procedure.</summary>
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			List<SpInfo> procedures = new List<SpInfo>();
			procedures.Add(new SpInfo("EvdeFen", "XML", "CreateSchema", 1, "Creates a schema file for the table described by URI and XPath.", null));
			string location = Location();
			if (!oU.Pd(location) && Directory.Exists(location))
			{
				foreach (string file in Directory.GetFiles(location, "*.rsb"))
					procedures.Add(new SpInfo("EvdeFen", "XML", Path.GetFileNameWithoutExtension(file), 1, null, null));
			}
			return procedures.FindAll(p => oU.Pd(procedureName) || PAM.I(p.GetProcedureName(), procedureName)).ToArray();
		}

		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Runs a statement. A procedure call ("CreateSchema" or a .rsb script) passes the
		/// parameters as inputs. A query on a .rsd table runs the script's method for the
		/// statement (GET for SELECT); the connection's own table is read by the GET operation,
		/// and any other table does not exist.
		/// </summary>
		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			return Execute(query.GetQuery(), null, parameters);
		}

		internal IResultSet Execute(SqlParser parser, string procedure, QueryParameterCollection parameters)
		{
			PNk input = connection.Input();
			if (parameters != null)
			{
				foreach (QueryParameter parameter in parameters)
					input.Qm(parameter.GetName().TrimStart('@', ':', '?'), parameter.GetValueAsString());
			}
			if (procedure != null)
			{
				if (PAM.I(procedure, "CreateSchema"))
					return Rows(Run("CREATESCHEMA", input, new YQt(null, procedure)), null);
				return Rows(Run("GET", input, new YQt(null, procedure)), null);
			}
			YQt statement = new YQt(parser, null);
			EvdeFen.Sql.StatementType type = parser.GetStatementType();
			string table = parser.GetStatement().GetTable().GetName();
			// The check goes through GetTables, so a table left out of the Tables property does
			// not exist for queries either.
			if (GetTables(null, null, table).Length == 0)
				throw new IM("XMLProviderError", "The table " + table + " does not exist.");
			string script = SchemaFile(table, ".rsd");
			// With GenerateSchemaFiles=OnUse, the first query of the URI/XPath table writes its schema file.
			if (script == null && PAM.I(table, "XMLData") && PAM.I(connection.GetConnectionProperty("GenerateSchemaFiles"), "OnUse"))
				Generate(table);
			ColumnInfo[] columns = GetColumns(null, null, table);
			List<PNk> rows;
			if (script != null)
			{
				// Every statement other than SELECT, INSERT and DELETE runs the script's MERGE
				// method.
				string method = type == EvdeFen.Sql.StatementType.SELECT ? "GET" : type == EvdeFen.Sql.StatementType.INSERT ? "POST" : type == EvdeFen.Sql.StatementType.DELETE ? "DELETE" : "MERGE";
				rows = Map(PdR.Load(script).Run(null, input, method), columns);
			}
			else
				rows = Run("GET", input, statement);
			// A statement other than SELECT still runs, but returns no columns, no rows and 0
			// affected.
			if (type != EvdeFen.Sql.StatementType.SELECT)
				return new RowResultSet(new ColumnInfo[0], new List<object[]>(), 0);
			return Rows(rows, columns);
		}

		/// <summary>Names a script's rows by column: the value at the column's other:xPath, else under its name.</summary>
		private static List<PNk> Map(List<PNk> rows, ColumnInfo[] columns)
		{
			List<PNk> mapped = new List<PNk>();
			foreach (PNk row in rows)
			{
				PNk item = new PNk();
				foreach (ColumnInfo column in columns)
				{
					string xpath = column.GetExtraInfo("other:xPath");
					// The value at the column's other:xPath wins; the column's own name is the
					// fallback.
					string value = (oU.Pd(xpath) ? null : row.lg(xpath)) ?? row.lg(column.GetColumnName());
					if (value != null)
						item.Qm(column.GetColumnName(), value);
				}
				mapped.Add(item);
			}
			return mapped;
		}

		/// <summary>Typed rows; without known columns, the columns are the attributes of the rows.</summary>
		private static IResultSet Rows(List<PNk> items, ColumnInfo[] columns)
		{
			if (columns == null)
			{
				List<ColumnInfo> found = new List<ColumnInfo>();
				foreach (PNk item in items)
				{
					foreach (string name in item.names)
					{
						if (!found.Exists(c => PAM.I(c.GetColumnName(), name)))
							found.Add(new ColumnInfo(found.Count, name, null, null, null, name, (int)DbType.String, 2000, 0, 0, "string", false, false, false, true, true, false, false, null, null, null));
					}
				}
				columns = found.ToArray();
			}
			List<object[]> rows = new List<object[]>();
			foreach (PNk item in items)
			{
				object[] values = new object[columns.Length];
				for (int i = 0; i < columns.Length; i++)
				{
					int count = item.lx(columns[i].GetColumnName());
					// An attribute with several values becomes one comma-joined value. For
					// example, "a" and "b" give "a,b".
					string value = count > 1 ? string.Join(",", item.Qt(columns[i].GetColumnName(), true).ToArray(typeof(string)) as string[]) : item.lg(columns[i].GetColumnName());
					values[i] = RN.V(value, (DbType)columns[i].GetDataType());
				}
				rows.Add(values);
			}
			return new RowResultSet(columns, rows, items.Count);
		}
	}

	/// <summary>Metadata layer: keeps each table's columns once read.</summary>
	internal class MZ : ProxyIDataAccess
	{
		private readonly Dictionary<string, ColumnInfo[]> columns = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);
		public MZ(IDataAccess next) : base(next) { }
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			ColumnInfo[] found;
			// A null table name is never cached. The cache lasts until Disconnect.
			if (tableName == null || !columns.TryGetValue(tableName, out found))
			{
				found = base.GetColumns(catalogName, schemaName, tableName);
				if (tableName != null)
					columns[tableName] = found;
			}
			return found;
		}
		public override void Disconnect()
		{
			columns.Clear();
			base.Disconnect();
		}
	}

	/// <summary>
	/// Query layer: applies a SELECT's WHERE (with its parameters), ORDER BY, OFFSET/LIMIT and
	/// column list to the rows of the table.
	/// </summary>
	internal class gb : ProxyIDataAccess
	{
		public gb(IDataAccess next) : base(next) { }

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			IResultSet result = base.ExecuteQuery(query, parameters, maxRows);
			SqlParser parser = query.GetQuery();
			RowResultSet table = result as RowResultSet;
			// Only SELECT results held in memory are filtered; anything else is returned
			// unchanged.
			if (parser == null || table == null || parser.GetStatementType() != EvdeFen.Sql.StatementType.SELECT)
				return result;
			SqlQueryStatement select = (SqlQueryStatement)parser.GetStatement();
			List<object[]> rows = new List<object[]>();
			foreach (object[] row in table.rows)
			{
				if (select.GetCriteria() == null || RN.Test(select.GetCriteria(), table.columns, row, parameters))
					rows.Add(row);
			}
			SqlCollection<SqlOrderSpec> order = select.GetOrderBy();
			if (order != null && order.Size() > 0)
			{
				List<object[]> sorted = new List<object[]>(rows);
				// List.Sort is not stable, so rows equal on every key may change order.
				sorted.Sort(delegate (object[] a, object[] b)
				{
					foreach (SqlOrderSpec spec in order)
					{
						int index = RN.Index(table.columns, RN.Name(spec.GetExpr()));
						int compared = RN.Compare(a[index], b[index]);
						if (compared != 0)
							return spec.GetOrder() == SortOrder.Desc ? -compared : compared;
					}
					return 0;
				});
				rows = sorted;
			}
			// A negative offset counts as 0.
			int offset = Math.Max(select.GetOffset(), 0);
			int limit = select.GetLimit();
			// A positive maxRows caps the LIMIT, and a negative LIMIT means no limit. For example,
			// LIMIT 50 with maxRows 20 returns at most 20 rows.
			if (maxRows > 0 && (limit < 0 || maxRows < limit))
				limit = maxRows;
			// The range is clamped to the rows that exist. For example, 12 rows with offset 10 and
			// limit 5 give rows 10 and 11.
			rows = rows.GetRange(Math.Min(offset, rows.Count), Math.Max(0, Math.Min(rows.Count - offset, limit < 0 ? int.MaxValue : limit)));
			// A maxRows of 0, as sent by PrepareQuery, returns the columns with no rows.
			if (maxRows == 0)
				rows.Clear();
			if (select.IsAsteriskQuery())
				return new RowResultSet(table.columns, rows, rows.Count);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			List<int> picked = new List<int>();
			foreach (SqlColumn column in select.GetColumns())
			{
				int index = RN.Index(table.columns, column.GetColumnName());
				picked.Add(index);
				// An aliased column keeps the type and size of the column it names.
				columns.Add(column.HasAlias() ? new ColumnInfo(columns.Count, column.GetAlias(), null, null, null, column.GetAlias(), table.columns[index].GetDataType(), table.columns[index].GetColumnSize(), 0, 0, table.columns[index].GetDataTypeName(), false, false, false, true, true, false, false, null, null, null) : new ColumnInfo(columns.Count, table.columns[index]));
			}
			List<object[]> projected = rows.ConvertAll(delegate (object[] row)
			{
				object[] values = new object[picked.Count];
				for (int i = 0; i < picked.Count; i++)
					values[i] = row[picked[i]];
				return values;
			});
			return new RowResultSet(columns.ToArray(), projected, projected.Count);
		}
	}

	/// <summary>Enhanced SQL layer, chosen when SupportEnhancedSQL is on; the query layer below already evaluates the whole query in memory.</summary>
	internal class PYZ : ProxyIDataAccess
	{
		public PYZ(IDataAccess next) : base(next) { }
	}

	/// <summary>Outer layer: reports every failure as the provider's error.</summary>
	internal class CA : ProxyIDataAccess
	{
		public CA(IDataAccess next) : base(next) { }
		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			try
			{
				return base.ExecuteQuery(query, parameters, maxRows);
			}
			catch (IM ex)
			{
				// Provider errors (IM) are rethrown as YEW with status 500 and the original as the
				// inner exception. Other exceptions pass through unchanged.
				throw new YEW(ex.Message, 500, ex);
			}
		}
	}
}
