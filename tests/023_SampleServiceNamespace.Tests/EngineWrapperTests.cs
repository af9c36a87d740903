// 023's EngineWrapper through the stand-in for SQL Server: searches against a customers table
// and changes it through parameterised SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using gardelio.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SampleServiceNamespace;
using SqlServerStandIn;

namespace SampleServiceNamespace.Tests
{
	[TestClass]
	public class EngineWrapperTests
	{
		private static string workFolder;
		private static string connectionString;
		private static EngineWrapper wrapper;

		private const string Project = @"<Project Name=""customers"">
  <DataSource Name=""customers"" DataSourceType=""System.Data.SqlClient.SqlConnection"" ConnectionString=""{0}"" TableName=""customers"" />
  <MatchDefinition>
    <Criterion Fuzzy=""true"" IgnoreCase=""true"" Level=""0.7""><Map Table=""customers"" Field=""firstname"" /></Criterion>
    <Criterion Fuzzy=""true"" IgnoreCase=""true"" Level=""0.8""><Map Table=""customers"" Field=""lastname"" /></Criterion>
  </MatchDefinition>
  <MatchDefinition>
    <Criterion Exact=""true"" IgnoreCase=""true"" Level=""1""><Map Table=""customers"" Field=""lastname"" /></Criterion>
    <Criterion Exact=""true"" IgnoreCase=""true"" Level=""1""><Map Table=""customers"" Field=""city"" /></Criterion>
  </MatchDefinition>
</Project>";

		/// <summary>
		/// The stand-in serves a customers table; webservice.ini and customers.dmeproj are written
		/// to a work folder, which becomes the current directory EngineWrapper works under.
		/// </summary>
		[ClassInitialize]
		public static void Start(TestContext context)
		{
			workFolder = Path.Combine(Path.GetTempPath(), "023-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(workFolder, "projects"));
			TdsServer server = new TdsServer(0, Path.Combine(workFolder, "customers.db"));
			server.Start();
			connectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=standin;";
			execute("create table customers (custid int, firstname varchar(50), lastname varchar(50), city varchar(50), lastupdate datetime default (getdate()))");
			string[] rows = { "1,John,Smith,Boston", "2,Jon,Smith,Boston", "3,Mary,Jones,Denver", "4,Marie,Jones,Denver", "5,Peter,Brown,Austin", "6,Pete,Brown,Austin", "7,Alice,Walker,Miami" };
			foreach (string row in rows)
			{
				string[] v = row.Split(',');
				execute("insert into customers (custid, firstname, lastname, city) values (@p0, @p1, @p2, @p3)", v[0], v[1], v[2], v[3]);
			}
			File.WriteAllText(Path.Combine(workFolder, "projects", "customers.dmeproj"), string.Format(Project, connectionString));
			File.WriteAllLines(Path.Combine(workFolder, "webservice.ini"), new[]
			{
				"[AppSettings]",
				"connectionstring=" + connectionString,
				"projectsPath=" + Path.Combine(workFolder, "projects"),
				"dataPath=" + Path.Combine(workFolder, "appdata"),
				"tempDataPath=" + Path.Combine(workFolder, "apptemp"),
				"pathForRegistrationFile=" + Path.Combine(workFolder, "registration"),
				"[PkFieldName]",
				"customers=custid"
			});
			Directory.SetCurrentDirectory(workFolder);
			wrapper = createWrapper();
		}

		private static EngineWrapper createWrapper()
		{
			return new EngineWrapper("customers");
		}

		[ClassCleanup]
		public static void Stop()
		{
			wrapper.Dispose();
			SqlConnection.ClearAllPools();
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(workFolder, true);
		}

		private static int execute(string sql, params string[] values)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				SqlCommand command = new SqlCommand(sql, connection);
				for (int i = 0; i < values.Length; i++)
				{
					command.Parameters.AddWithValue("@p" + i, values[i]);
				}
				return command.ExecuteNonQuery();
			}
		}

		private static object scalar(string sql)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				return new SqlCommand(sql, connection).ExecuteScalar();
			}
		}

		/// <summary>
		/// The search values in MatchingFieldNames order, one record after the other.
		/// </summary>
		private static string[] searchValues(params string[][] records)
		{
			List<string> values = new List<string>();
			foreach (string[] record in records)
			{
				foreach (string field in wrapper.MatchingFieldNames)
				{
					int index = Array.FindIndex(new[] { "firstname", "lastname", "city" }, f => f.Equals(field, StringComparison.OrdinalIgnoreCase));
					values.Add(record[index]);
				}
			}
			return values.ToArray();
		}

		/// <summary>
		/// "custid:group" of each row of a FindMatches result; fills the group of each search
		/// record (column 7) and checks that a search record's rows share its group.
		/// </summary>
		private static List<string> customerGroups(InMemoryTable result, Dictionary<int, int> groupBySearchRecord)
		{
			List<string> groups = new List<string>();
			for (int row = 0; row < result.RecordCount; row++)
			{
				int group = Convert.ToInt32(result.GetData(row, 1));
				int searchRecord = Convert.ToInt32(result.GetData(row, 7));
				int known;
				if (groupBySearchRecord.TryGetValue(searchRecord, out known))
				{
					Assert.AreEqual(known, group, "search record " + searchRecord);
				}
				groupBySearchRecord[searchRecord] = group;
				groups.Add(Convert.ToString(result.GetData(row, "custid")) + ":" + group);
			}
			return groups;
		}

		private static List<string> customerGroups(InMemoryTable result)
		{
			return customerGroups(result, new Dictionary<int, int>());
		}

		/// <summary>
		/// Values in TableFieldNames order from "field=value" texts; fields not given are null.
		/// </summary>
		private static string[] tableValues(params string[] fieldValues)
		{
			string[] values = new string[wrapper.TableFieldNames.Length];
			foreach (string fieldValue in fieldValues)
			{
				string[] parts = fieldValue.Split('=');
				values[Array.IndexOf(wrapper.TableFieldNames, parts[0])] = parts[1];
			}
			return values;
		}

		[TestMethod]
		public void SearchFindsTheNearDuplicatesOfTheSearchRecord()
		{
			CollectionAssert.AreEquivalent(new[] { "firstname", "lastname", "city" }, wrapper.MatchingFieldNames);
			InMemoryTable result = wrapper.FindMatches("customers", searchValues(new[] { "Jonn", "Smith", "" }), 1);
			CollectionAssert.AreEquivalent(new[] { "1:1", "2:1" }, customerGroups(result));
			Assert.IsFalse(wrapper.SearchInProgress);
		}

		/// <summary>
		/// SearchInProgress is the flag FindMatches waits on: while it is set, a search waits.
		/// </summary>
		[TestMethod]
		public void SearchWaitsWhileSearchInProgressIsSet()
		{
			wrapper.SearchInProgress = true;
			Task<int> search = Task.Run(() => wrapper.FindMatches("customers", searchValues(new[] { "Pete", "Brown", "" }), 1).RecordCount);
			try
			{
				Assert.IsFalse(search.Wait(300));
			}
			finally
			{
				wrapper.SearchInProgress = false;
			}
			Assert.IsTrue(search.Wait(10000));
			Assert.AreEqual(2, search.Result);
		}

		/// <summary>
		/// Search records 0 and 1 land in one group, so they are matched again one by one and their
		/// groups are numbered after the others; a second search numbers them the same way.
		/// </summary>
		[TestMethod]
		public void RepeatedSearchesNumberTheirGroupsInTurn()
		{
			string[] values = searchValues(new[] { "Jon", "Smith", "" }, new[] { "Jonn", "Smith", "" }, new[] { "Marie", "Jones", "Denver" }, new[] { "Pete", "Brown", "" });
			for (int search = 0; search < 2; search++)
			{
				Dictionary<int, int> groupBySearchRecord = new Dictionary<int, int>();
				List<string> groups = customerGroups(wrapper.FindMatches("customers", values, 4), groupBySearchRecord);
				int first = groupBySearchRecord[0];
				int second = groupBySearchRecord[1];
				CollectionAssert.AreEquivalent(new[] { 3, 4 }, new[] { first, second }, "search " + search);
				CollectionAssert.AreEquivalent(new[] { "3:1", "4:1", "5:2", "6:2", "1:" + first, "2:" + first, "1:" + second, "2:" + second }, groups, "search " + search);
			}
		}

		/// <summary>
		/// An empty first name fails the fuzzy definition; the exact one on last name and city
		/// still finds the record's duplicates.
		/// </summary>
		[TestMethod]
		public void SearchWithAnEmptyFieldMatchesOnTheOtherDefinition()
		{
			CollectionAssert.AreEquivalent(new[] { "3:1", "4:1" }, customerGroups(wrapper.FindMatches("customers", searchValues(new[] { "", "Jones", "Denver" }), 1)));
			Assert.AreEqual(0, wrapper.FindMatches("customers", searchValues(new[] { "", "Jones", "" }), 1).RecordCount);
		}

		/// <summary>
		/// With the change log the search records are matched against the table and the log: a
		/// record the log marks deleted (D) since loading drops out, one it adds (I) is found.
		/// </summary>
		[TestMethod]
		public void SearchWithTheChangeLogSeesTheChangesSinceLoading()
		{
			execute("create table customerslog (custid int, firstname varchar(50), lastname varchar(50), city varchar(50), lastupdate datetime, ACTION varchar(1))");
			using (EngineWrapper logWrapper = new EngineWrapper("customers", true))
			{
				CollectionAssert.AreEquivalent(new[] { "1:1", "2:1" }, customerGroups(logWrapper.FindMatches("customers", searchValues(new[] { "Jonn", "Smith", "" }), 1)));
				execute("insert into customerslog values (2, 'Jon', 'Smith', 'Boston', getdate(), 'D')");
				execute("insert into customerslog values (8, 'John', 'Smith', 'Boston', getdate(), 'I')");
				CollectionAssert.AreEquivalent(new[] { "1:1", "8:1" }, customerGroups(logWrapper.FindMatches("customers", searchValues(new[] { "Jonn", "Smith", "" }), 1)));
			}
		}

		[TestMethod]
		public void InsertUpdateAndDeleteChangeTheTableAndSaySo()
		{
			string error;
			// Every table field but the last (lastupdate, filled by the table) is written.
			Assert.AreEqual("lastupdate", wrapper.TableFieldNames[wrapper.TableFieldNames.Length - 1]);
			Assert.IsTrue(wrapper.InsertRecord("customers", tableValues("custid=20", "firstname=Zoe", "lastname=O'Neil", "city=Salem"), out error), error);
			Assert.AreEqual("O'Neil", scalar("select lastname from customers where custid = 20"));
			Assert.IsTrue(wrapper.UpdateRecord("customers", tableValues("custid=20", "firstname=Zoey", "lastname=O'Neill"), "20", out error), error);
			Assert.AreEqual("Zoey O'Neill ", scalar("select firstname || ' ' || lastname || ' ' || city from customers where custid = 20"));
			Assert.IsTrue(wrapper.DeleteRecord("customers", "20", out error), error);
			Assert.AreEqual(0, scalar("select count(*) from customers where custid = 20"));

			Assert.IsFalse(wrapper.DeleteRecord("customers", "20", out error));
			Assert.IsFalse(wrapper.InsertRecord("nosuchtable", tableValues("custid=21"), out error));
			StringAssert.Contains(error, "table not found");
		}

		[TestMethod]
		public void AWrongPasswordIsRefused()
		{
			using (SqlConnection connection = new SqlConnection(connectionString.Replace("Password=standin", "Password=wrong")))
			{
				Assert.AreEqual(18456, Assert.ThrowsException<SqlException>(() => connection.Open()).Number);
			}
		}
	}
}
