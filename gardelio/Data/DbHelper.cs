using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

namespace gardelio.Data
{
	/// <summary>
	/// Column names of a stored data source's settings row.
	/// </summary>
	public static class DataSourceFieldNames
	{
		public static string DataSourceType
		{
			get { return "DataSourceType"; }
		}

		public static string ConnectionString
		{
			get { return "ConnectionString"; }
		}

		public static string TableName
		{
			get { return "TableName"; }
		}

		public static string SelectCmd
		{
			get { return "SelectCmd"; }
		}
	}

	/// <summary>
	/// How a data source is read: the ADO.NET connection class (DataSourceType, a type name,
	/// found at run time), its connection string, and the table or the select command.
	/// </summary>
	public class ReaderConfiguration
	{
		public string DataSourceType { get; set; }
		public string ConnectionString { get; set; }
		public string TableName { get; set; }
		public string SelectCmd { get; set; }

		/// <summary>
		/// The select command, or all rows of the table.
		/// </summary>
		public string GetSelectCommand()
		{
			// An empty SelectCmd counts as unset. TableName is appended unquoted, so a name
			// needing quotes must already carry the source's own quoting.
			return string.IsNullOrEmpty(SelectCmd) ? "SELECT * FROM " + TableName : SelectCmd;
		}

		public void LoadFromDataRow(DataRow row)
		{
			DataSourceType = field(row, DataSourceFieldNames.DataSourceType);
			ConnectionString = field(row, DataSourceFieldNames.ConnectionString);
			TableName = field(row, DataSourceFieldNames.TableName);
			SelectCmd = field(row, DataSourceFieldNames.SelectCmd);
		}

		private static string field(DataRow row, string name)
		{
			// A missing column and a database null both give null, so a settings row may omit any
			// of these columns.
			return row.Table.Columns.Contains(name) && row[name] != DBNull.Value ? Convert.ToString(row[name]) : null;
		}
	}

	/// <summary>
	/// Reads a data source through the ADO.NET connection class its configuration names.
	/// </summary>
	public class DbHelper
	{
		protected ReaderConfiguration configuration;
		private DbConnection connection;

		public DbHelper(ReaderConfiguration configuration)
		{
			this.configuration = configuration;
		}

		/// <summary>
		/// The rows the last ReadTable read.
		/// </summary>
		public DataTable Table { get; private set; }

		public ReaderConfiguration GetConfiguration()
		{
			return configuration;
		}

		public void SetConfiguration(ReaderConfiguration configuration)
		{
			this.configuration = configuration;
		}

		/// <summary>
		/// Finds the connection class by its name: as a type name the runtime resolves ("Type,
		/// Assembly" loads the assembly beside the program or from the GAC), or in the
		/// assemblies already loaded.
		/// </summary>
		public static Type FindConnectionType(string typeName)
		{
			// For a name without an assembly part, Type.GetType searches only the calling assembly
			// and mscorlib, hence the scan of loaded assemblies next.
			Type type = Type.GetType(typeName);
			if (type == null)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					// The first loaded assembly found holding the name wins.
					type = assembly.GetType(typeName);
					if (type != null)
					{
						break;
					}
				}
			}
			// Types that are not DbConnection are refused here, so the cast in Connect can't fail
			// on a wrong type.
			if (type == null || !typeof(DbConnection).IsAssignableFrom(type))
			{
				throw new TypeLoadException("no ADO.NET connection class " + typeName);
			}
			return type;
		}

		public bool Connect(out string error)
		{
			// error is empty on success, never null.
			error = "";
			try
			{
				Type type = FindConnectionType(configuration.DataSourceType);
				connection = (DbConnection)Activator.CreateInstance(type);
				connection.ConnectionString = configuration.ConnectionString;
				connection.Open();
				return true;
			}
			catch (Exception exc)
			{
				error = exc.Message;
				// A failed open leaves no connection, so Disconnect has nothing to dispose.
				connection = null;
				return false;
			}
		}

		public void Disconnect()
		{
			if (connection != null)
			{
				connection.Dispose();
				connection = null;
			}
		}

		public int ExecuteCmd(string cmd)
		{
			// Needs a connection opened by Connect. Returns the affected row count, or -1 for
			// statements that report none.
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = cmd;
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Reads the rows of the configured select into Table; with connect, opens the
		/// connection first and closes it after.
		/// </summary>
		public bool ReadTable(ReaderConfiguration configuration, bool connect, out string error)
		{
			// The given configuration replaces the helper's own, also for later Connect calls.
			this.configuration = configuration;
			// Without connect, the connection already opened by Connect is used and left open.
			if (connect && !Connect(out error))
			{
				return false;
			}
			error = "";
			try
			{
				using (DbCommand command = connection.CreateCommand())
				{
					command.CommandText = configuration.GetSelectCommand();
					using (DbDataReader reader = command.ExecuteReader())
					{
						DataTable table = new DataTable(configuration.TableName);
						table.Load(reader);
						// Table is replaced only after a full load, so a failed read keeps the
						// previous rows.
						Table = table;
					}
				}
				return true;
			}
			catch (Exception exc)
			{
				error = exc.Message;
				return false;
			}
			finally
			{
				// Runs on success and failure alike, but closes the connection only when this call
				// opened it.
				if (connect)
				{
					Disconnect();
				}
			}
		}
	}

	/// <summary>
	/// A DbHelper over SQL Server.
	/// </summary>
	public class SqlDbHelper : DbHelper
	{
		/// <summary>
		/// The SqlClient type is given by its assembly-qualified name, so Type.GetType resolves it
		/// directly in FindConnectionType.
		/// </summary>
		public SqlDbHelper(string connectionString) : base(new ReaderConfiguration
		{
			DataSourceType = typeof(SqlConnection).AssemblyQualifiedName,
			ConnectionString = connectionString
		})
		{
		}

		/// <summary>
		/// The date as SQL Server reads it in a literal whatever the server's language.
		/// </summary>
		public static string DateTimeToString(DateTime value)
		{
			// Four-digit year first, a T before the time, and milliseconds. The Kind and any
			// offset are dropped.
			return value.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public static class ReaderToVariableTableConvertor
	{
		/// <summary>
		/// Copies the rows the source read into a new table file under the folder. Database
		/// nulls become null. On failure returns null and sets error.
		/// </summary>
		public static OnDriveTable Copy(DbHelper source, string folder, string name, ref string error)
		{
			// Table stays null until a ReadTable succeeds. An error already set by the caller is
			// kept.
			if (source.Table == null)
			{
				error = string.IsNullOrEmpty(error) ? "no rows were read" : error;
				return null;
			}
			// overwrite replaces an existing file of that name. Not temporary, so the file stays
			// after Dispose.
			OnDriveTable table = new OnDriveTable(folder, name, FileAccess.ReadWrite, FileShare.Read, true, true,
				OperationModes.OnDriveFullCaching, false, OnDriveTable.PrioritiesForMemory.None);
			foreach (DataColumn column in source.Table.Columns)
			{
				// Every column is nullable, so database nulls stay null rather than becoming the
				// type's empty value.
				table.AddField(column.ColumnName, column.DataType, true);
			}
			for (int row = 0; row < source.Table.Rows.Count; row++)
			{
				object[] values = source.Table.Rows[row].ItemArray;
				for (int col = 0; col < values.Length; col++)
				{
					table.SetData(values[col] == DBNull.Value ? null : values[col], row, col);
				}
			}
			// The returned table keeps its file open read-write until the caller disposes it.
			table.Flush();
			return table;
		}
	}

	/// <summary>
	/// Reads an ini file: [section] lines, then key=value lines; ';' starts a comment line.
	/// </summary>
	public class IniParser
	{
		/// <summary>
		/// Keys are section and key joined by a newline, which no ini line holds, so pairs of
		/// different sections can't collide. Lookups ignore case.
		/// </summary>
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public IniParser(string fileName)
		{
			// Keys before the first section header belong to no named section.
			string section = "";
			foreach (string rawLine in File.ReadAllLines(fileName))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith(";"))
				{
					continue;
				}
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2).Trim();
					continue;
				}
				int equals = line.IndexOf('=');
				// A line without '=', or starting with it, is skipped. A repeated key overwrites
				// the earlier value.
				if (equals > 0)
				{
					// Only the first '=' splits, so a value may itself contain '='.
					settings[section + "\n" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			}
		}

		/// <summary>
		/// The value, or null when the section has no such key.
		/// </summary>
		public string GetSetting(string section, string key)
		{
			string value;
			return settings.TryGetValue(section + "\n" + key, out value) ? value : null;
		}
	}
}
