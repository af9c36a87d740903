using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.Access;
using System.Diagnostics;
using System.IO;
using dcp170D;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessProvider.Tests
{
	[TestClass]
	public class AccessProviderTests
	{
		private string path;

		/// <summary>A new database made by the provider's file engine: table Customers and saved query ParisCustomers.</summary>
		[TestInitialize]
		public void MakeDatabase()
		{
			path = Path.Combine(Path.GetTempPath(), "access-" + Guid.NewGuid().ToString("N") + ".mdb");
			// ListsTablesViewsAndColumns expects exactly this column order and these types.
			GNN database = GNG.Create(path);
			database.CreateTable("Customers", "Id", GNX.bpi, "Name", GNX.bpl, "City", GNX.bpl, "Balance", GNX.x, "Joined", GNX.bpj, "Active", GNX.d);
			database.CreateQuery("ParisCustomers", "Customers", new[] { "Id", "Name" }, "City = 'Paris'");
			database.aF();
		}

		[TestCleanup]
		public void RemoveDatabase()
		{
			// Pooled connections would otherwise keep the .mdb open, and File.Delete could fail.
			AccessConnection.ClearAllPools();
			File.Delete(path);
		}

		private AccessConnection Open()
		{
			AccessConnection connection = new AccessConnection("Data Source=" + path);
			connection.Open();
			return connection;
		}

		private static int Execute(AccessConnection connection, string sql, params object[] parameters)
		{
			AccessCommand command = connection.CreateCommand();
			command.CommandText = sql;
			// Parameters come as name, value pairs. An odd count throws IndexOutOfRangeException.
			for (int i = 0; i < parameters.Length; i += 2) command.Parameters.Add((string)parameters[i], parameters[i + 1]);
			return command.ExecuteNonQuery();
		}

		private static List<string> Rows(AccessConnection connection, string sql, params object[] parameters)
		{
			AccessCommand command = connection.CreateCommand();
			command.CommandText = sql;
			for (int i = 0; i < parameters.Length; i += 2) command.Parameters.Add((string)parameters[i], parameters[i + 1]);
			List<string> rows = new List<string>();
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					reader.GetValues(values);
					// Invariant culture keeps 12.5 as "12.5". DBNull and null both become "", so a
					// missing value shows as an empty field.
					rows.Add(string.Join("|", Array.ConvertAll(values, v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
				}
			}
			return rows;
		}

		private static void AddCustomers(AccessConnection connection)
		{
			Execute(connection, "INSERT INTO Customers (Id, Name, City, Balance, Joined, Active) VALUES (1, 'Ann', 'Paris', 12.5, '2020-01-02', true)");
			// Bob and Cid get no Joined, which reads back empty.
			Execute(connection, "INSERT INTO Customers (Id, Name, City, Balance, Active) VALUES (2, 'Bob', 'Lyon', 3, false)");
			Execute(connection, "INSERT INTO Customers (Id, Name, City, Balance, Active) VALUES (@id, @name, @city, @balance, @active)",
				"@id", 3, "@name", "Cid", "@city", "Paris", "@balance", 1.25, "@active", true);
		}

		[TestMethod]
		public void ConnectionStringTakesHiddenOptionsInAnyCase()
		{
			AccessConnectionStringBuilder builder = new AccessConnectionStringBuilder("Data Source=" + path + ";BatchSize=5");
			Assert.AreEqual("5", builder["BatchSize"]);
			StringAssert.EndsWith(builder.ConnectionString, ";batchsize=5");
		}

		[TestMethod]
		public void ClearAndANewConnectionStringDropEarlierSettings()
		{
			AccessConnectionStringBuilder builder = new AccessConnectionStringBuilder("Data Source=" + path);
			builder.ConnectionString = "Offline=true";
			Assert.AreEqual("offline=True", builder.ConnectionString);
			builder.Clear();
			Assert.AreEqual("", builder.ConnectionString);
		}

		[TestMethod]
		public void OpensAnMdbFileAndTestsTheConnection()
		{
			using (AccessConnection connection = Open())
			{
				Assert.AreEqual(ConnectionState.Open, connection.State);
				connection.TestConnection();
			}
		}

		[TestMethod]
		public void SelectWithWhereReadsTheMatchingRows()
		{
			using (AccessConnection connection = Open())
			{
				AddCustomers(connection);
				CollectionAssert.AreEqual(new[] { "Ann|12.5|2020-01-02", "Cid|1.25|" },
					Rows(connection, "SELECT Name, Balance, Joined FROM Customers WHERE City = 'Paris'").ConvertAll(r => r.Replace(" 00:00:00", "").Replace("01/02/2020", "2020-01-02")));
				// Cid is also in Paris, but her balance of 1.25 fails Balance > 10.
				CollectionAssert.AreEqual(new[] { "1|Ann" }, Rows(connection, "SELECT Id, Name FROM Customers WHERE City = @city AND Balance > 10 AND Active = true", "@city", "Paris"));
				// No Id is 7 or 8, so only the NOT branch matches.
				CollectionAssert.AreEqual(new[] { "Bob" }, Rows(connection, "SELECT Name FROM Customers WHERE NOT (City = 'Paris') OR Id IN (7, 8)"));
			}
		}
	
		[TestMethod]
		public void ListsTablesViewsAndColumns()
		{
			using (AccessConnection connection = Open())
			{
				List<string> tables = new List<string>();
				foreach (DataRow row in connection.GetSchema("Tables").Rows) tables.Add((string)row["TABLE_NAME"]);
				// mdbDefinedViews is listed next to the real table.
				CollectionAssert.AreEqual(new[] { "Customers", "mdbDefinedViews" }, tables);
				DataTable views = connection.GetSchema("Views");
				Assert.AreEqual(1, views.Rows.Count);
				Assert.AreEqual("ParisCustomers", views.Rows[0]["TABLE_NAME"]);
				Assert.AreEqual("SELECT Id, Name FROM [Customers] WHERE City = 'Paris';", views.Rows[0]["DESCRIPTION"]);
				List<string> columns = new List<string>();
				foreach (DataRow row in connection.GetSchema("Columns", new[] { null, null, "Customers" }).Rows) columns.Add(row["COLUMN_NAME"] + ":" + row["DATA_TYPE"]);
				CollectionAssert.AreEqual(new[] { "Id:LONG", "Name:TEXT", "City:TEXT", "Balance:DOUBLE", "Joined:SHORT_DATE_TIME", "Active:BOOLEAN" }, columns);
			}
		}

		[TestMethod]
		public void ReadsASavedQueryAsAViewAndThroughMdbDefinedViews()
		{
			using (AccessConnection connection = Open())
			{
				AddCustomers(connection);
				CollectionAssert.AreEqual(new[] { "1|Ann", "3|Cid" }, Rows(connection, "SELECT * FROM ParisCustomers"));
				CollectionAssert.AreEqual(new[] { "Cid" }, Rows(connection, "SELECT Name FROM ParisCustomers WHERE Id > 1"));
				CollectionAssert.AreEqual(new[] { "SELECT Id, Name FROM [Customers] WHERE City = 'Paris';|ParisCustomers" }, Rows(connection, "SELECT Query, Name FROM mdbDefinedViews"));
			}
		}

		[TestMethod]
		public void InsertUpdateAndDeleteChangeTheFile()
		{
			using (AccessConnection connection = Open())
			{
				AddCustomers(connection);
				// Ann and Cid are the Paris rows.
				Assert.AreEqual(2, Execute(connection, "UPDATE Customers SET Balance = 0, City = @city WHERE City = 'Paris'", "@city", "Nice"));
				Assert.AreEqual(1, Execute(connection, "DELETE FROM Customers WHERE Name = 'Bob'"));
				// This copies two rows with only Id and Name set, so the copies repeat Ids 1 and 3
				// and have empty City and Balance.
				Assert.AreEqual(2, Execute(connection, "INSERT INTO Customers (Id, Name) SELECT Id, Name FROM Customers WHERE City = 'Nice'"));
			}
			// A second connection shows the changes reached the file.
			using (AccessConnection connection = Open())
			{
				CollectionAssert.AreEqual(new[] { "1|Ann|Nice|0", "3|Cid|Nice|0", "1|Ann||", "3|Cid||" }, Rows(connection, "SELECT Id, Name, City, Balance FROM Customers"));
			}
			{
				// The file stays readable by another Jet 4 reader (mdbtools' mdb-export).
				Process export = Process.Start(new ProcessStartInfo("mdb-export", "\"" + path + "\" Customers") { RedirectStandardOutput = true, UseShellExecute = false });
				string text = export.StandardOutput.ReadToEnd();
				export.WaitForExit();
				// Joined is empty, and Active true is exported as 1.
				StringAssert.Contains(text, "3,\"Cid\",\"Nice\",0,,1");
			}
		}

		[TestMethod]
		public void StatementsTheSourceCannotRunAreRefused()
		{
			using (AccessConnection connection = Open())
			{
				AddCustomers(connection);
				// ORDER BY is refused by this provider, though the email provider accepts it.
				StringAssert.Contains(Assert.ThrowsException<AccessException>(() => Rows(connection, "SELECT Name FROM Customers ORDER BY Name")).Message, "Not supported SELECT");
				StringAssert.Contains(Assert.ThrowsException<AccessException>(() => Rows(connection, "SELECT a.Name FROM Customers a JOIN Customers b ON a.Id = b.Id")).Message, "Joins are not supported");
				StringAssert.Contains(Assert.ThrowsException<AccessException>(() => Rows(connection, "SELECT Nope FROM Customers")).Message, "Nope");
			}
		}

		[TestMethod]
		public void AFileThatIsNotADatabaseIsRefused()
		{
			// Open still succeeds. The file is rejected only once it is read.
			File.WriteAllText(path, "Id,Name\n1,Ann\n");
			using (AccessConnection connection = Open())
			{
				AccessException error = Assert.ThrowsException<AccessException>(() => connection.TestConnection());
				StringAssert.Contains(error.Message, "not an Access database");
				Assert.ThrowsException<AccessException>(() => Rows(connection, "SELECT * FROM Customers"));
			}
		}
	}
}
