// Tests of the stand-in for SQL Server: System.Data.SqlClient connects to it on a free loopback
// port and runs the statement forms the project sends.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SqlServerStandIn;

namespace SqlServerStandIn.Tests
{
	[TestClass]
	public class SqlServerStandInTests
	{
		private static string databaseFile;
		private static string connectionString;

		[ClassInitialize]
		public static void StartServer(TestContext context)
		{
			databaseFile = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db");
			TdsServer server = new TdsServer(0, databaseFile);
			server.Start();
			connectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=standin;Connect Timeout=10";
		}

		[ClassCleanup]
		public static void RemoveDatabase()
		{
			SqlConnection.ClearAllPools();
			File.Delete(databaseFile);
		}

		private static int execute(SqlConnection connection, string sql, params object[] nameValues)
		{
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				for (int i = 0; i < nameValues.Length; i += 2)
				{
					command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
				}
				return command.ExecuteNonQuery();
			}
		}

		private static DataTable select(SqlConnection connection, string sql, params object[] nameValues)
		{
			using (SqlCommand command = new SqlCommand(sql, connection))
			{
				for (int i = 0; i < nameValues.Length; i += 2)
				{
					command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
				}
				DataTable table = new DataTable();
				new SqlDataAdapter(command).Fill(table);
				return table;
			}
		}

		[TestMethod]
		public void TableIsCreatedFilledReadChangedAndEmptied()
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				execute(connection, "create table people (id int, name nvarchar(50), born datetime, note nvarchar(max))");
				Assert.AreEqual(1, execute(connection, "insert into people (id, name, born, note) values (@id, @name, @born, @note)",
					"@id", 1, "@name", "O'Brien", "@born", new DateTime(1970, 5, 6, 7, 8, 9), "@note", DBNull.Value));
				Assert.AreEqual(1, execute(connection, "insert into people (id, name, born, note) values (@id, @name, @born, @note)",
					"@id", 2, "@name", "Smith", "@born", DBNull.Value, "@note", new string('x', 5000)));

				DataTable first = select(connection, "select id, name, born, note from people where name = @name", "@name", "O'Brien");
				Assert.AreEqual(1, first.Rows.Count);
				Assert.AreEqual(typeof(int), first.Columns["id"].DataType);
				Assert.AreEqual(1, first.Rows[0]["id"]);
				Assert.AreEqual(new DateTime(1970, 5, 6, 7, 8, 9), first.Rows[0]["born"]);
				Assert.AreEqual(DBNull.Value, first.Rows[0]["note"]);
				DataTable second = select(connection, "select top 1 note, born from people where id = @id", "@id", 2);
				Assert.AreEqual(5000, ((string)second.Rows[0]["note"]).Length);
				Assert.AreEqual(DBNull.Value, second.Rows[0]["born"]);

				Assert.AreEqual(1, execute(connection, "update people set name = @name where id = @id", "@name", "Smyth", "@id", 2));
				Assert.AreEqual("Smyth", new SqlCommand("select name from people where id = 2", connection).ExecuteScalar());
				Assert.AreEqual(2, execute(connection, "delete from people where id > @id", "@id", 0));
				Assert.AreEqual(0, new SqlCommand("select count(*) from people", connection).ExecuteScalar());
			}
		}

		[TestMethod]
		public void BadSqlComesBackAsSqlExceptionAndTheConnectionStaysUsable()
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				SqlException error = null;
				try
				{
					execute(connection, "selec nothing from @x", "@x", 1);
				}
				catch (SqlException exc)
				{
					error = exc;
				}
				Assert.IsNotNull(error);
				StringAssert.Contains(error.Message, "syntax error");
				Assert.AreEqual(16, error.Class);
				Assert.AreEqual(5, new SqlCommand("select 5", connection).ExecuteScalar());
			}
		}

		/// <summary>
		/// 023 resolves table names with object_id and reads column types from the sys tables.
		/// </summary>
		[TestMethod]
		public void ObjectIdAndSystemTablesDescribeTheSqliteSchema()
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				execute(connection, "create table customers (custid int, fullname varchar(80), lastupdate datetime)");
				using (SqlCommand check = new SqlCommand("select object_id(@tableName)", connection))
				{
					check.Parameters.AddWithValue("@tableName", "dbo.customers");
					Assert.AreNotEqual(DBNull.Value, check.ExecuteScalar());
					check.Parameters["@tableName"].Value = "nosuchtable";
					Assert.AreEqual(DBNull.Value, check.ExecuteScalar());
				}
				DataTable types = select(connection, @"select t.name as typename, c.name as columnname from syscolumns c
left join sysobjects o on (c.id = o.id) left join systypes t on (c.xtype = t.xtype)
where t.status = 0 and o.name = 'customers'");
				Assert.AreEqual(3, types.Rows.Count);
				Assert.AreEqual("varchar", types.Select("columnname = 'fullname'")[0]["typename"]);
				Assert.AreEqual("datetime", types.Select("columnname = 'lastupdate'")[0]["typename"]);
			}
		}
	}
}
