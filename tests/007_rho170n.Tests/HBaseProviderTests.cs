using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.ApacheHBase;
using System.Net;
using System.Net.Sockets;
using System.Text;
using HBaseRestStandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Rho170n.Tests
{
	/// <summary>The ApacheHBase provider against the HBase REST stand-in (127.0.0.1, a free port).</summary>
	[TestClass]
	public class HBaseProviderTests
	{
		private HBaseRestServer server;
		private ApacheHBaseConnection connection;

		[TestInitialize]
		public void Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new HBaseRestServer(port);
			server.Put("people", "alice", "info:name", "Alice");
			server.Put("people", "alice", "info:age", "31");
			server.Put("people", "bob", "info:name", "Bob");
			server.Put("people", "bob", "info:age", "45");
			server.Put("people", "carol", "info:name", "Carol");
			server.Put("people", "carol", "info:city", "Oslo");
			server.Put("people", "anna", "info:name", "Anna");
			server.Put("people", "anna", "info:age", "27");
			server.CreateTable("empty", "cf");
			server.Start();
			connection = new ApacheHBaseConnection("Server=127.0.0.1;Port=" + port);
			connection.Open();
		}

		[TestCleanup]
		public void Stop()
		{
			connection.Close();
			server.Dispose();
		}

		private List<string> Column(string sql, string column)
		{
			List<string> values = new List<string>();
			using (IDataReader reader = new ApacheHBaseCommand(sql, connection).ExecuteReader())
			{
				while (reader.Read())
					values.Add(Convert.ToString(reader[column]));
			}
			return values;
		}

		private static string Cell(Table table, string row, string column)
		{
			SortedDictionary<string, byte[]> cells;
			byte[] value;
			return table.Rows.TryGetValue(row, out cells) && cells.TryGetValue(column, out value) ? Encoding.UTF8.GetString(value) : null;
		}

		[TestMethod]
		public void BuilderClearDropsEarlierSettings()
		{
			ApacheHBaseConnectionStringBuilder builder = new ApacheHBaseConnectionStringBuilder("Server=127.0.0.1;Port=1");
			builder.Clear();
			Assert.AreEqual("", builder.ConnectionString);
			builder.ConnectionString = "Server=h";
			Assert.AreEqual("server=h", builder.ConnectionString);
		}

		[TestMethod]
		public void ConnectsAndTestsTheService()
		{
			connection.TestConnection();
			Assert.IsInstanceOfType(System.ComponentModel.TypeDescriptor.GetConverter(new ApacheHBaseConnectionStringBuilder("Server=127.0.0.1;Port=1")), typeof(System.ComponentModel.TypeConverter));
			int port = server.Port;
			server.Dispose();
			ApacheHBaseConnection down = new ApacheHBaseConnection("Server=127.0.0.1;Port=" + port);
			Assert.ThrowsException<Exception>(() => { try { down.TestConnection(); } catch (Exception e) { throw new Exception(e.Message, e); } });
		}

		[TestMethod]
		public void ListsTablesAndInfersColumnsFromRows()
		{
			List<string> tables = new List<string>();
			foreach (DataRow row in connection.GetSchema("Tables").Rows)
				tables.Add((string)row["TABLE_NAME"]);
			CollectionAssert.AreEqual(new[] { "empty", "people" }, tables);

			Dictionary<string, string> columns = new Dictionary<string, string>();
			foreach (DataRow row in connection.GetSchema("Columns", new[] { null, null, "people" }).Rows)
				columns[(string)row["COLUMN_NAME"]] = (string)row["DATA_TYPE"];
			CollectionAssert.AreEquivalent(new[] { "RowKey", "info:age", "info:city", "info:name" }, new List<string>(columns.Keys));
			Assert.AreEqual("int", columns["info:age"]);
			Assert.AreEqual("string", columns["info:name"]);
		}

		[TestMethod]
		public void SelectsThroughScannerFiltersAndLimit()
		{
			CollectionAssert.AreEqual(new[] { "alice", "anna", "bob", "carol" }, Column("SELECT * FROM people", "RowKey"));
			CollectionAssert.AreEqual(new[] { "Bob" }, Column("SELECT [info:name] FROM people WHERE RowKey = 'bob'", "info:name"));
			CollectionAssert.AreEqual(new[] { "alice", "anna" }, Column("SELECT RowKey FROM people WHERE RowKey LIKE 'a%'", "RowKey"));
			CollectionAssert.AreEqual(new[] { "carol" }, Column("SELECT RowKey, [info:city] FROM people WHERE [info:city] = 'Oslo'", "RowKey"));
			CollectionAssert.AreEqual(new[] { "alice", "anna", "carol" }, Column("SELECT RowKey FROM people WHERE NOT [info:name] = 'Bob'", "RowKey"));
			CollectionAssert.AreEqual(new[] { "alice", "anna", "bob", "carol" }, Column("SELECT RowKey FROM people WHERE NOT ([info:name] = 'Alice' AND [info:age] = '45')", "RowKey"));
			CollectionAssert.AreEqual(new[] { "alice", "bob" }, Column("SELECT RowKey FROM people WHERE RowKey = 'alice' OR RowKey = 'bob'", "RowKey"));
			CollectionAssert.AreEqual(new[] { "alice", "anna" }, Column("SELECT RowKey FROM people LIMIT 2", "RowKey"));
			CollectionAssert.AreEqual(new[] { "bob" }, Column("SELECT RowKey FROM people WHERE RowKey LIKE '%b'", "RowKey"));
			ApacheHBaseCommand command = new ApacheHBaseCommand("SELECT [info:age] FROM people WHERE RowKey = @key", connection);
			command.Parameters.Add("@key", "anna");
			Assert.AreEqual(27, command.ExecuteScalar());
			CollectionAssert.AreEqual(new[] { "alice", "carol" }, Column("SELECT RowKey FROM people WHERE RowKey = 'alice' OR [info:city] = 'Oslo'", "RowKey"));
		}

		[TestMethod]
		public void InsertsUpdatesAndDeletesRowsByRowKey()
		{
			Table people = server.GetTable("people");
			Assert.AreEqual(1, new ApacheHBaseCommand("INSERT INTO people (RowKey, [info:name], [info:age]) VALUES ('dave', 'Dave', '52')", connection).ExecuteNonQuery());
			Assert.AreEqual("Dave", Cell(people, "dave", "info:name"));
			Assert.AreEqual("52", Cell(people, "dave", "info:age"));
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("INSERT INTO people (RowKey, [info:name]) VALUES ('dave', 'Again')", connection).ExecuteNonQuery()), "already exists");
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("INSERT INTO people ([info:name]) VALUES ('NoKey')", connection).ExecuteNonQuery()), "RowKey");

			Assert.AreEqual(1, new ApacheHBaseCommand("UPDATE people SET [info:city] = 'Rome' WHERE RowKey = 'bob'", connection).ExecuteNonQuery());
			Assert.AreEqual("Rome", Cell(people, "bob", "info:city"));
			Assert.AreEqual("Bob", Cell(people, "bob", "info:name"));
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("UPDATE people SET [info:city] = 'X' WHERE RowKey = 'nobody'", connection).ExecuteNonQuery()), "does not exist");
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("UPDATE people SET [info:city] = 'X' WHERE [info:name] = 'Bob'", connection).ExecuteNonQuery()), "RowKey must be specified");

			Assert.AreEqual(1, new ApacheHBaseCommand("DELETE FROM people WHERE RowKey = 'carol'", connection).ExecuteNonQuery());
			Assert.IsFalse(people.Rows.ContainsKey("carol"));
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("DELETE FROM people WHERE RowKey IN ('alice', 'bob')", connection).ExecuteNonQuery()), "one row");
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("DELETE FROM people WHERE RowKey = 'alice' OR [info:name] = 'Bob'", connection).ExecuteNonQuery()), "Invalid use of OR");
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("DELETE FROM people WHERE RowKey != 'alice'", connection).ExecuteNonQuery()), "RowKey must be specified");
			Assert.IsTrue(people.Rows.ContainsKey("alice"));
		}

		[TestMethod]
		public void AltersAndDropsTableSchema()
		{
			new ApacheHBaseCommand("INSERT INTO sys_tables (TableName, ColumnFamily) VALUES ('orders', 'o')", connection).ExecuteNonQuery();
			CollectionAssert.AreEquivalent(new[] { "o" }, new List<string>(server.GetTable("orders").Families));
			new ApacheHBaseCommand("ALTER TABLE orders ADD x VARCHAR(10)", connection).ExecuteNonQuery();
			CollectionAssert.AreEquivalent(new[] { "o", "x" }, new List<string>(server.GetTable("orders").Families));
			new ApacheHBaseCommand("INSERT INTO orders (RowKey, [x:total]) VALUES ('o1', '10')", connection).ExecuteNonQuery();
			Assert.AreEqual("10", Cell(server.GetTable("orders"), "o1", "x:total"));

			new ApacheHBaseCommand("DROP TABLE orders", connection).ExecuteNonQuery();
			Assert.IsNull(server.GetTable("orders"));
			new ApacheHBaseCommand("EXEC Delete TableName = 'empty'", connection).ExecuteNonQuery();
			Assert.IsNull(server.GetTable("empty"));
			StringAssert.Contains(Wrap(() => new ApacheHBaseCommand("DROP TABLE orders", connection).ExecuteNonQuery()), "404");
		}

		[TestMethod]
		public void ServerWithItsPortAndNoSlashSelectsRows()
		{
			connection.Close();
			connection = new ApacheHBaseConnection("Server=http://127.0.0.1:" + server.Port + ";Port=80");
			connection.Open();
			CollectionAssert.AreEqual(new[] { "Bob" }, Column("SELECT [info:name] FROM people WHERE RowKey = 'bob'", "info:name"));
		}

		[TestMethod]
		public void MissingTableIsReported()
		{
			StringAssert.Contains(Wrap(() => Column("SELECT * FROM nosuchtable", "RowKey")), "404");
		}

		/// <summary>The message of the exception an action throws (fails when it throws none).</summary>
		private static string Wrap(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				return e.Message;
			}
			Assert.Fail("No exception was thrown.");
			return null;
		}

		private static string Wrap(Func<object> action) { return Wrap(() => { action(); }); }
	}
}
