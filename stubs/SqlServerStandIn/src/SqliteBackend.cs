// Stand-in for SQL Server: runs the statements of one session on the SQLite database file
// (Microsoft.Data.Sqlite) and turns the results into TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// Stand-in for SQL Server: one SQLite connection per TDS session. SQL Server forms the
	/// callers use are translated or emulated: object_id() and getdate() are SQLite functions;
	/// sysobjects, syscolumns and systypes are temporary views over the SQLite schema;
	/// dbo. prefixes, N'' prefixes, (max) lengths and SET options are dropped;
	/// date literals 'yyyy-MM-ddTHH:mm' lose the T, so they compare with the stored
	/// 'yyyy-MM-dd HH:mm:ss' text as SQL Server compares dates; SELECT TOP n becomes LIMIT n.
	/// </summary>
	internal class SqliteBackend : IDisposable
	{
		private static readonly Regex dboPrefix = new Regex(@"\[dbo\]\.|\bdbo\.", RegexOptions.IgnoreCase);
		private static readonly Regex setOption = new Regex(@"\bset\s+(fmtonly|no_browsetable|nocount|xact_abort|arithabort|quoted_identifier|ansi_\w+|textsize)\b[^;\r\n]*;?", RegexOptions.IgnoreCase);
		private static readonly Regex nationalLiteral = new Regex(@"(?<![\w'])N'");
		private static readonly Regex maxLength = new Regex(@"\(\s*max\s*\)", RegexOptions.IgnoreCase);
		private static readonly Regex isoDateLiteral = new Regex(@"'(\d{4}-\d{2}-\d{2})T(\d{2}:\d{2})");
		private static readonly Regex selectTop = new Regex(@"^(\s*select\s+(?:distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);

		private readonly SqliteConnection connection;

		public SqliteBackend(string databaseFile)
		{
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = databaseFile;
			builder.DefaultTimeout = 30;
			builder.Pooling = false;
			connection = new SqliteConnection(builder.ToString());
			connection.Open();
			connection.CreateFunction("object_id", (string name) => objectId(name));
			// getdate() returns text here, while SQL Server's getdate() returns a datetime value.
			connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText =
					"create temp view if not exists sysobjects as select rowid as id, name, case type when 'view' then 'V' else 'U' end as xtype, case type when 'view' then 'V' else 'U' end as type from main.sqlite_master where type in ('table', 'view');" +
					"create temp view if not exists syscolumns as select m.rowid as id, p.name as name, lower(p.type) as xtype, p.cid + 1 as colid from main.sqlite_master m join pragma_table_info(m.name) p where m.type in ('table', 'view');" +
					"create temp view if not exists systypes as select distinct lower(p.type) as xtype, lower(trim(case when instr(p.type, '(') > 0 then substr(p.type, 1, instr(p.type, '(') - 1) else p.type end)) as name, 0 as status from main.sqlite_master m join pragma_table_info(m.name) p where m.type in ('table', 'view');";
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// object_id('name'): the table's or view's row id in sqlite_master, or null.
		/// </summary>
		private long? objectId(string name)
		{
			if (name == null)
			{
				return null;
			}
			name = dboPrefix.Replace(name, "").Trim('[', ']', '"');
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "select rowid from main.sqlite_master where type in ('table', 'view') and name = @name collate nocase";
				command.Parameters.AddWithValue("@name", name);
				object id = command.ExecuteScalar();
				return id == null ? (long?)null : (long)id;
			}
		}

		public void ExecuteBatch(string sql, TokenWriter reply)
		{
			Execute(sql, new Dictionary<string, object>(), reply, false);
		}

		/// <summary>
		/// Runs every statement of the text. Each result set is sent as COLMETADATA, ROWs and a
		/// DONE; the rows changed are counted in the last DONE. A failure becomes an ERROR token.
		/// </summary>
		public void Execute(string sql, Dictionary<string, object> parameters, TokenWriter reply, bool isRpc)
		{
			byte inner = isRpc ? TokenWriter.TokenDoneInProc : (byte)0xFD;
			try
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.CommandText = translate(sql);
					foreach (KeyValuePair<string, object> parameter in parameters)
					{
						object value = parameter.Value;
						if (value is decimal)
						{
							// Decimal parameters are sent as double, so digits beyond double
							// precision are lost, unlike SQL Server, which keeps decimals exact.
							value = (double)(decimal)value;
						}
						command.Parameters.AddWithValue(parameter.Key, value ?? DBNull.Value);
					}
					int affected;
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						do
						{
							if (reader.FieldCount > 0)
							{
								writeResultSet(reader, reply, inner);
							}
						}
						while (reader.NextResult());
						affected = reader.RecordsAffected;
					}
					if (isRpc)
					{
						if (affected >= 0)
						{
							reply.WriteDone(TokenWriter.DoneMore | TokenWriter.DoneCount, TokenWriter.CmdInsert, affected, inner);
						}
						reply.WriteReturnStatus(0);
						reply.WriteDone(TokenWriter.DoneFinal, 0, 0, TokenWriter.TokenDoneProc);
					}
					else
					{
						reply.WriteDone(affected >= 0 ? TokenWriter.DoneCount : TokenWriter.DoneFinal, TokenWriter.CmdInsert, Math.Max(affected, 0));
					}
				}
			}
			catch (Exception exc)
			{
				// Every failure is error 50000 with SQLite's message, where SQL Server would give
				// its own error number and text.
				reply.WriteError(50000, exc.Message);
				reply.WriteDone(TokenWriter.DoneError, 0, 0, isRpc ? TokenWriter.TokenDoneProc : (byte)0xFD);
			}
		}

		private static string translate(string sql)
		{
			sql = dboPrefix.Replace(sql, "");
			sql = setOption.Replace(sql, "");
			sql = nationalLiteral.Replace(sql, "'");
			sql = maxLength.Replace(sql, "");
			sql = isoDateLiteral.Replace(sql, "'$1 $2");
			Match top = selectTop.Match(sql);
			if (top.Success)
			{
				sql = top.Groups[1].Value + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " limit " + top.Groups[2].Value;
			}
			return sql;
		}

		private static void writeResultSet(SqliteDataReader reader, TokenWriter reply, byte doneToken)
		{
			int count = reader.FieldCount;
			string[] names = new string[count];
			string[] declaredTypes = new string[count];
			for (int i = 0; i < count; i++)
			{
				names[i] = reader.GetName(i);
				try
				{
					declaredTypes[i] = reader.GetDataTypeName(i);
				}
				catch (InvalidOperationException)
				{
				}
			}
			List<object[]> rows = new List<object[]>();
			while (reader.Read())
			{
				object[] row = new object[count];
				for (int i = 0; i < count; i++)
				{
					object value = reader.GetValue(i);
					row[i] = value is DBNull ? null : value;
				}
				rows.Add(row);
			}
			ColumnKind[] kinds = new ColumnKind[count];
			for (int i = 0; i < count; i++)
			{
				kinds[i] = ValueConverter.KindOf(declaredTypes[i], rows, i);
			}
			reply.WriteColumnMetadata(names, kinds, rows);
			bool[] maxColumns = TokenWriter.MaxColumns(rows, kinds);
			foreach (object[] row in rows)
			{
				reply.WriteRow(row, kinds, maxColumns);
			}
			reply.WriteDone(TokenWriter.DoneMore | TokenWriter.DoneCount, TokenWriter.CmdSelect, rows.Count, doneToken);
		}

		public void Dispose()
		{
			connection.Dispose();
		}
	}

	/// <summary>
	/// Stand-in for SQL Server: picks the TDS type of a SQLite result column and converts values.
	/// </summary>
	internal static class ValueConverter
	{
		/// <summary>
		/// The declared column type decides (varchar, int, bigint, datetime, float, bit, blob...);
		/// without one the values do. A kind that some value does not fit widens to the next.
		/// </summary>
		public static ColumnKind KindOf(string declaredType, List<object[]> rows, int column)
		{
			string decl = (declaredType ?? "").ToLowerInvariant();
			ColumnKind kind;
			if (decl.Contains("char") || decl.Contains("text") || decl.Contains("clob") || decl.Contains("xml") || decl.Contains("uniqueidentifier"))
				kind = ColumnKind.String;
			else if (decl == "bit")
				kind = ColumnKind.Bit;
			else if (decl.Contains("bigint"))
				kind = ColumnKind.Int64;
			else if (decl.Contains("int"))
				kind = ColumnKind.Int32;
			else if (decl.Contains("date") || decl.Contains("time"))
				kind = ColumnKind.DateTime;
			else if (decl.Contains("real") || decl.Contains("floa") || decl.Contains("doub") || decl.Contains("dec") || decl.Contains("num") || decl.Contains("money"))
				kind = ColumnKind.Double;
			else if (decl.Contains("blob") || decl.Contains("binary") || decl.Contains("image"))
				kind = ColumnKind.Binary;
			else
				kind = rows.Exists(row => row[column] is byte[]) ? ColumnKind.Binary : ColumnKind.Int32;
			while (!allFit(kind, rows, column))
			{
				kind = kind == ColumnKind.Int32 ? ColumnKind.Int64 : kind == ColumnKind.Int64 || kind == ColumnKind.Bit ? ColumnKind.Double : ColumnKind.String;
			}
			return kind;
		}

		private static bool allFit(ColumnKind kind, List<object[]> rows, int column)
		{
			foreach (object[] row in rows)
			{
				object value = row[column];
				if (value == null)
					continue;
				bool fits;
				switch (kind)
				{
					case ColumnKind.Int32: fits = value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue; break;
					case ColumnKind.Int64: fits = value is long; break;
					case ColumnKind.Bit: fits = value is long && ((long)value == 0 || (long)value == 1); break;
					case ColumnKind.Double: fits = value is long || value is double; break;
					case ColumnKind.DateTime: DateTime parsed; fits = value is string && DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed); break;
					case ColumnKind.Binary: fits = value is byte[]; break;
					default: fits = true; break;
				}
				if (!fits)
					return false;
			}
			return true;
		}

		public static DateTime ToDateTime(object value)
		{
			return value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}

		public static string ToText(object value)
		{
			byte[] bytes = value as byte[];
			if (bytes != null)
			{
				return "0x" + BitConverter.ToString(bytes).Replace("-", "");
			}
			if (value is double)
			{
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
