using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.Salesforce;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SalesforceStandIn;

namespace Rfo170L.Tests
{
	[TestClass]
	public class SalesforceProviderTests
	{
		private SalesforceServer server;

		[TestInitialize]
		public void Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new SalesforceServer(port);
			server.AddRecord("Account", new Dictionary<string, string> { { "Name", "Acme" }, { "Industry", "Energy" }, { "NumberOfEmployees", "120" } });
			server.AddRecord("Account", new Dictionary<string, string> { { "Name", "Globex" }, { "Industry", "Banking" }, { "NumberOfEmployees", "45" } });
			server.AddRecord("Account", new Dictionary<string, string> { { "Name", "Initech" }, { "Industry", "Energy" }, { "NumberOfEmployees", "300" } });
			server.Start();
		}

		[TestCleanup]
		public void Stop()
		{
			server.Dispose();
		}

		/// <summary>
		/// The provider's licence check stays in force and no key is made here, so each test begins
		/// behind it: on a connection whose check is marked as already run. LicenceCheckStaysInForce
		/// shows the check itself.
		/// </summary>
		private SalesforceConnection Connect(string password = "secret")
		{
			SalesforceConnection connection = new SalesforceConnection("User=user@example.com;Password=" + password + ";LoginURL=" + server.LoginUrl);
			typeof(SalesforceConnection).GetField("rtk_pass", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(connection, true);
			return connection;
		}

		[TestMethod]
		public void LicenceCheckStaysInForce()
		{
			using (SalesforceConnection connection = new SalesforceConnection("User=user@example.com;Password=secret;LoginURL=" + server.LoginUrl))
			{
				SalesforceCommand command = connection.CreateCommand();
				command.CommandText = "SELECT Name FROM Account";
				Assert.ThrowsException<System.ComponentModel.LicenseException>(() => command.ExecuteReader());
			}
		}

		[TestMethod]
		public void LogsInAndTestsTheConnection()
		{
			using (SalesforceConnection connection = Connect())
			{
				connection.TestConnection();
				connection.Open();
				Assert.AreEqual(ConnectionState.Open, connection.State);
			}
		}

		[TestMethod]
		public void SelectsWithWhereOrderByAndLimit()
		{
			using (SalesforceConnection connection = Connect())
			{
				SalesforceCommand command = connection.CreateCommand();
				command.CommandText = "SELECT Name, NumberOfEmployees FROM Account WHERE Industry = 'Energy' ORDER BY NumberOfEmployees DESC LIMIT 5";
				List<string> names = new List<string>();
				using (SalesforceDataReader reader = command.ExecuteReader())
					while (reader.Read())
						names.Add(reader["Name"] + ":" + reader["NumberOfEmployees"]);
				CollectionAssert.AreEqual(new[] { "Initech:300", "Acme:120" }, names);
			}
		}
	
		[TestMethod]
		public void IsNullSelectsTheRowsWithoutAValue()
		{
			server.AddRecord("Account", new Dictionary<string, string> { { "Name", "Hooli" }, { "NumberOfEmployees", "7" } });
			using (SalesforceConnection connection = Connect())
			{
				List<string> names = new List<string>();
				using (SalesforceDataReader reader = new SalesforceCommand("SELECT Name FROM Account WHERE Industry IS NULL", connection).ExecuteReader())
					while (reader.Read())
						names.Add((string)reader["Name"]);
				CollectionAssert.AreEqual(new[] { "Hooli" }, names);
			}
		}

		[TestMethod]
		public void PagesThroughQueryMore()
		{
			server.PageSize = 2;
			using (SalesforceConnection connection = Connect())
			{
				SalesforceCommand command = new SalesforceCommand("SELECT Name FROM Account ORDER BY Name", connection);
				List<string> names = new List<string>();
				using (SalesforceDataReader reader = command.ExecuteReader())
					while (reader.Read())
						names.Add((string)reader["Name"]);
				CollectionAssert.AreEqual(new[] { "Acme", "Globex", "Initech" }, names);
			}
		}

		[TestMethod]
		public void InsertsUpdatesUpsertsAndDeletes()
		{
			using (SalesforceConnection connection = Connect())
			{
				SalesforceCommand insert = new SalesforceCommand("INSERT INTO Account (Name, Industry) VALUES (@name, 'Retail')", connection);
				insert.Parameters.Add("@name", "Umbrella");
				Assert.AreEqual(1, insert.ExecuteNonQuery());
				string id = server.Records("Account").Find(r => r["Name"] == "Umbrella")["Id"];
				Assert.AreEqual("Retail", server.Records("Account").Find(r => r["Id"] == id)["Industry"]);

				Assert.AreEqual(1, new SalesforceCommand("UPDATE Account SET Industry = 'Energy' WHERE Id = '" + id + "'", connection).ExecuteNonQuery());
				Assert.AreEqual("Energy", server.Records("Account").Find(r => r["Id"] == id)["Industry"]);

				Assert.AreEqual(1, new SalesforceCommand("UPSERT INTO Account (Id, Name) VALUES ('" + id + "', 'Umbrella Corp')", connection).ExecuteNonQuery());
				Assert.AreEqual("Umbrella Corp", server.Records("Account").Find(r => r["Id"] == id)["Name"]);
				Assert.AreEqual(4, server.Records("Account").Count);

				Assert.AreEqual(1, new SalesforceCommand("DELETE FROM Account WHERE Id = '" + id + "'", connection).ExecuteNonQuery());
				Assert.IsNull(server.Records("Account").Find(r => r["Id"] == id));
			}
		}

		[TestMethod]
		public void ListsTablesAndColumns()
		{
			server.AddRecord("Contact", new Dictionary<string, string> { { "LastName", "Smith" } });
			using (SalesforceConnection connection = Connect())
			{
				List<string> tables = new List<string>();
				foreach (DataRow row in connection.GetSchema("Tables").Rows)
					tables.Add((string)row["TABLE_NAME"]);
				CollectionAssert.AreEqual(new[] { "Account", "Contact" }, tables);

				Dictionary<string, DataRow> columns = new Dictionary<string, DataRow>();
				foreach (DataRow row in connection.GetSchema("Columns", new[] { null, null, "Account" }).Rows)
					columns[(string)row["COLUMN_NAME"]] = row;
				Assert.IsTrue((bool)columns["Id"]["IS_KEY"]);
				Assert.IsTrue((bool)columns["Id"]["IS_READONLY"]);
				Assert.AreEqual("double", columns["NumberOfEmployees"]["DATA_TYPE"]);
				Assert.AreEqual("string", columns["Name"]["DATA_TYPE"]);
				Assert.IsFalse((bool)columns["Name"]["IS_READONLY"]);
			}
		}

		[TestMethod]
		public void EmptyResultKeepsItsColumns()
		{
			using (SalesforceConnection connection = Connect())
			{
				DataTable table = new DataTable();
				new SalesforceDataAdapter("SELECT Name, Industry FROM Account WHERE Name = 'none'", connection).Fill(table);
				Assert.AreEqual(0, table.Rows.Count);
				Assert.AreEqual(2, table.Columns.Count);
				Assert.AreEqual("Industry", table.Columns[1].ColumnName);
			}
		}

		[TestMethod]
		public void SysTablesAreAnsweredByTheirScripts()
		{
			using (SalesforceConnection connection = Connect())
			{
				List<string> rows = new List<string>();
				using (SalesforceDataReader reader = new SalesforceCommand("SELECT * FROM sys_tables", connection).ExecuteReader())
					while (reader.Read())
						rows.Add(reader["TableName"] + ":" + reader["Type"]);
				CollectionAssert.AreEqual(new[] { "Account:TABLE" }, rows);

				rows.Clear();
				using (SalesforceDataReader reader = new SalesforceCommand("SELECT * FROM sys_tablecolumns WHERE TableName = 'Account'", connection).ExecuteReader())
					while (reader.Read())
						rows.Add(reader["ColumnName"] + ":" + reader["SystemDataType"] + ":" + reader["IsKey"]);
				CollectionAssert.IsSubsetOf(new[] { "Id:string:true", "Name:string:false", "NumberOfEmployees:double:false" }, rows);
			}
		}

		[TestMethod]
		public void GetDeletedProcedureListsDeletedRecords()
		{
			using (SalesforceConnection connection = Connect())
			{
				string id = server.Records("Account").Find(r => r["Name"] == "Globex")["Id"];
				new SalesforceCommand("DELETE FROM Account WHERE Id = '" + id + "'", connection).ExecuteNonQuery();
				SalesforceCommand command = new SalesforceCommand("GetDeleted", connection);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add("ObjectType", "Account");
				command.Parameters.Add("StartDate", DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-ddTHH:mm:ssZ"));
				command.Parameters.Add("EndDate", DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ"));
				List<string> ids = new List<string>();
				using (SalesforceDataReader reader = command.ExecuteReader())
					while (reader.Read())
						ids.Add((string)reader["Id"]);
				CollectionAssert.AreEqual(new[] { id }, ids);

				// The same through the statement form: GETDELETED with the time column of the options.
				command = new SalesforceCommand("GETDELETED FROM Account WHERE SystemModstamp > '" + DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-ddTHH:mm:ss") + "'", connection);
				ids.Clear();
				using (SalesforceDataReader reader = command.ExecuteReader())
					while (reader.Read())
						ids.Add((string)reader["Id"]);
				CollectionAssert.AreEqual(new[] { id }, ids);
			}
		}

		[TestMethod]
		public void CreateSchemaKeepsTheWordLimitInAText()
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(folder);
			using (SalesforceConnection connection = Connect())
			{
				connection.ConnectionString += ";Location=" + folder;
				connection.Open();
				// The CreateSchema operation is reached through the innermost data access of the engine.
				const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
				object engine = typeof(SalesforceConnection).BaseType.GetField("engine", flags).GetValue(connection);
				object core = engine.GetType().GetField("connection", flags).GetValue(engine);
				EvdeFen.Sql.IDataAccess access = (EvdeFen.Sql.IDataAccess)core.GetType().GetMethod("tf").Invoke(core, null);
				while (access.GetNext() != null)
					access = access.GetNext();
				object input = Activator.CreateInstance(access.GetType().Assembly.GetType("rfo170L.cSp"), true);
				input.GetType().GetMethod("TH", new[] { typeof(string), typeof(string) }).Invoke(input, new object[] { "TableName", "Named" });
				input.GetType().GetMethod("TH", new[] { typeof(string), typeof(string) }).Invoke(input, new object[] { "SOQL", "SELECT Name FROM Account WHERE Name != 'limit'" });
				access.GetType().GetMethod("Run", flags).Invoke(access, new object[] { "CREATESCHEMA", null, input });
				StringAssert.Contains(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Named.rsd")), "<attr name='Name'");
			}
			System.IO.Directory.Delete(folder, true);
		}

		[TestMethod]
		public void ConvertLeadSendsAnAmpersandInAValueAsText()
		{
			using (SalesforceConnection connection = Connect())
			{
				SalesforceCommand command = new SalesforceCommand("ConvertLead", connection);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add("LeadId", "00Q000000000001");
				command.Parameters.Add("LeadId#1", "00Q000000000001");
				command.Parameters.Add("ConvertedStatus#1", "Closed - Converted");
				command.Parameters.Add("OpportunityName#1", "Smith & Sons");
				Exception error = null;
				try { command.ExecuteReader().Dispose(); } catch (Exception e) { error = e; }
				// The stand-in has no convertLead: it reads the request as XML and then refuses the operation.
				Assert.IsNotNull(error);
				StringAssert.Contains(error.Message, "INVALID_OPERATION");
			}
		}

		[TestMethod]
		public void RecordErrorOfAnUpdateIsThrown()
		{
			using (SalesforceConnection connection = Connect())
			{
				Exception error = null;
				try { new SalesforceCommand("UPDATE Account SET Name = 'x' WHERE Id = 'ACC000000000000999'", connection).ExecuteNonQuery(); }
				catch (Exception e) { error = e; }
				Assert.IsNotNull(error);
				StringAssert.Contains(error.Message, "ENTITY_IS_DELETED");
			}
		}

		[TestMethod]
		public void WrongPasswordFailsTheLogin()
		{
			using (SalesforceConnection connection = Connect("wrong"))
			{
				Exception error = null;
				try { connection.TestConnection(); } catch (Exception e) { error = e; }
				Assert.IsNotNull(error);
				StringAssert.Contains(error.Message, "INVALID_LOGIN");
				Assert.AreEqual(ConnectionState.Closed, connection.State);
			}
		}

		[TestMethod]
		public void NewConnectionStringDropsOptionsItLeavesOut()
		{
			SalesforceConnectionStringBuilder builder = new SalesforceConnectionStringBuilder("User=user@example.com;Password=secret");
			builder.ConnectionString = "User=other@example.com";
			Assert.IsFalse(builder.ShouldSerialize("Password"));
			StringAssert.DoesNotMatch(builder.ConnectionString, new System.Text.RegularExpressions.Regex("(?i)password"));
		}
	}
}
