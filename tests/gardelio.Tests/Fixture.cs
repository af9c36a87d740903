using System;
using System.Data.Common;
using System.IO;
using gardelio.Data;
using gardelio.Matching;

namespace gardelio.Tests
{
	/// <summary>
	/// A scratch folder with an SQLite database, reached through Mono's ADO.NET provider, which
	/// the projects name by type like any other connection class.
	/// </summary>
	internal sealed class Fixture : IDisposable
	{
		/// <summary>
		/// An assembly-qualified name, so DbHelper.FindConnectionType can resolve it. The same
		/// string goes into project files as their DataSourceType.
		/// </summary>
		public const string SqliteType = "Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

		/// <summary>
		/// A new folder per fixture keeps tests from sharing tables, databases or project files.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "gardelio-tests-" + Guid.NewGuid().ToString("N"));

		public Fixture()
		{
			Directory.CreateDirectory(Folder);
			// These settings are static, so each new Fixture points every later project load at
			// its own folder.
			ApplicationSettings.DataPath = Path.Combine(Folder, "data");
			ApplicationSettings.TempDataPath = Path.Combine(Folder, "temp");
		}

		public string ConnectionString
		{
			// Projects resolve |DataDirectory|, while CreateTable opens the database by its full
			// path instead.
			get { return "Data Source=|DataDirectory|test.db"; }
		}

		/// <summary>
		/// Creates the table with text columns and inserts the rows (values as parameters).
		/// </summary>
		public void CreateTable(string table, string[] columns, params string[][] rows)
		{
			using (DbConnection connection = (DbConnection)Activator.CreateInstance(DbHelper.FindConnectionType(SqliteType)))
			{
				connection.ConnectionString = "Data Source=" + Path.Combine(Folder, "test.db");
				connection.Open();
				// Table and column names go into the SQL as written; only the row values are
				// parameters.
				execute(connection, "CREATE TABLE " + table + " (" + string.Join(", ", Array.ConvertAll(columns, c => c + " TEXT")) + ")");
				foreach (string[] row in rows)
				{
					execute(connection, "INSERT INTO " + table + " VALUES (" + string.Join(", ", Array.ConvertAll(columns, c => "@" + c)) + ")", columns, row);
				}
			}
		}

		private static void execute(DbConnection connection, string sql, string[] names = null, string[] values = null)
		{
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				for (int i = 0; names != null && i < names.Length; i++)
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = "@" + names[i];
					// A null value is stored as SQL NULL. values needs as many entries as names.
					parameter.Value = (object)values[i] ?? DBNull.Value;
					command.Parameters.Add(parameter);
				}
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Writes a .dmeproj file with the given body and returns its path.
		/// </summary>
		public string WriteProject(string name, string body)
		{
			string path = Path.Combine(Folder, name + ".dmeproj");
			// name also becomes the project's Name attribute, which ProjectInfo.ProjectName
			// returns after loading.
			File.WriteAllText(path, "<Project Name=\"" + name + "\">" + body + "</Project>");
			return path;
		}

		public string SqliteSource(string name, string table)
		{
			return "<DataSource Name=\"" + name + "\" DataSourceType=\"" + SqliteType + "\" ConnectionString=\"" + ConnectionString + "\" TableName=\"" + table + "\" />";
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}
	}
}
