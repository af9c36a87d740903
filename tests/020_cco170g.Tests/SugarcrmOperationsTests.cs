using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvdeFen.Sql;
using EvdeFen.SugarCRM;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;
using SugarCrmStandIn;

namespace cco170g.Tests
{
    // The SugarCRM operations, driven through the registry's data access chain against the stand-in server.
    [TestClass]
    public class SugarcrmOperationsTests
    {
        private SugarCrmServer _server;
        private string _user;

        [TestInitialize]
        public void StartServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new SugarCrmServer(port);
            // A user per test, so the process-wide token cache never carries a token between tests.
            _user = "user" + Guid.NewGuid().ToString("N");
            _server.AddUser(_user, "secret");
            _server.AddModule("Accounts", JObject.Parse(@"{
                'id': {'name': 'id', 'type': 'id', 'isnull': 'false'},
                'name': {'name': 'name', 'type': 'name', 'len': '150', 'comment': 'Name of the Company'},
                'industry': {'name': 'industry', 'type': 'enum', 'len': '50'},
                'employees': {'name': 'employees', 'type': 'int'},
                'date_modified': {'name': 'date_modified', 'type': 'datetime', 'readonly': true},
                'assigned_user_name': {'name': 'assigned_user_name', 'type': 'relate', 'id_name': 'assigned_user_id'},
                'assigned_user_id': {'name': 'assigned_user_id', 'type': 'id'},
                'contacts': {'name': 'contacts', 'type': 'link', 'relationship': 'accounts_contacts'}}"));
            _server.AddModule("Contacts", JObject.Parse(@"{
                'id': {'name': 'id', 'type': 'id'},
                'last_name': {'name': 'last_name', 'type': 'varchar'}}"));
            _server.Start();
        }

        [TestCleanup]
        public void StopServer()
        {
            _server.Dispose();
        }

        private Connection Connect(string extra = "")
        {
            return new Connection("Url=" + _server.Url + ";User=" + _user + ";Password=secret;" + extra);
        }

        private IDataAccess Ops(Connection conn)
        {
            IDataAccess ops = SugarcrmDataAccessHelper.CreateDataAccess(DataAccessOptions.Default);
            ops.SetConnection(conn);
            return ops;
        }

        private static IResultSet Run(IDataAccess ops, string sql, params object[] namesAndValues)
        {
            QueryParameterCollection parameters = new QueryParameterCollection();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                parameters.Add(new QueryParameter((string)namesAndValues[i], (int)System.Data.DbType.String, namesAndValues[i + 1]));
            }
            return ops.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql)), parameters, -1);
        }

        private static List<string[]> Rows(IResultSet rs)
        {
            List<string[]> rows = new List<string[]>();
            while (rs.Next())
            {
                rows.Add(Enumerable.Range(0, rs.GetColumnCount()).Select(i => (string)rs.GetValue(i)).ToArray());
            }
            return rows;
        }

        [TestMethod]
        public void TestConnection_SignsInOnce_AndRefusesAWrongPassword()
        {
            IDataAccess ops = Ops(Connect());
            ops.TestConnection();
            ops.TestConnection();
            Assert.AreEqual(1, _server.TokensIssued, "the second test reuses the cached token");

            IDataAccess wrong = Ops(new Connection("Url=" + _server.Url + ";User=" + _user + ";Password=wrong"));
            SugarcrmException error = Assert.ThrowsException<SugarcrmException>(() => wrong.TestConnection());
            StringAssert.Contains(error.Message, "You must specify a valid username and password.");
        }

        [TestMethod]
        public void ListModulesAndFields()
        {
            IDataAccess ops = Ops(Connect());
            CollectionAssert.AreEquivalent(new[] { "Accounts", "Contacts" }, ops.GetTables("", "", null).Select(t => t.GetTableName()).ToArray());

            ColumnInfo[] columns = ops.GetColumns("", "", "Accounts");
            CollectionAssert.AreEqual(new[] { "Id", "Name", "Industry", "Employees", "Date_Modified", "Assigned_User_Name", "Assigned_User_Id" },
                columns.Select(c => c.GetColumnName()).ToArray(), "link fields are left out");
            ColumnInfo id = columns[0], name = columns[1], employees = columns[3], modified = columns[4], assigned = columns[5];
            Assert.IsTrue(id.GetIsKey());
            Assert.IsFalse(id.GetIsNullable());
            Assert.AreEqual(150, name.GetColumnSize());
            Assert.AreEqual("Name of the Company", name.GetDescription());
            Assert.AreEqual((int)System.Data.DbType.Int32, employees.GetDataType());
            Assert.AreEqual((int)System.Data.DbType.DateTime, modified.GetDataType());
            Assert.IsTrue(modified.GetIsReadonly());
            Assert.IsFalse(name.GetIsReadonly());
            Assert.AreEqual("assigned_user_id", assigned.GetExtraInfo("other:relatedId"));
        }

        [TestMethod]
        public void Query_FiltersOrdersAndPages()
        {
            foreach (string[] account in new[] { new[] { "Acme", "Banking" }, new[] { "Bolt", "Retail" }, new[] { "Apex", "Banking" }, new[] { "Zeta", "Banking" } })
            {
                _server.AddRecord("Accounts", new JObject(new JProperty("name", account[0]), new JProperty("industry", account[1])));
            }
            IDataAccess ops = Ops(Connect());

            List<string[]> rows = Rows(Run(ops, "SELECT Name, Industry FROM Accounts WHERE Industry = @industry ORDER BY Name DESC", "@industry", "Banking"));
            CollectionAssert.AreEqual(new[] { "Zeta", "Apex", "Acme" }, rows.Select(r => r[0]).ToArray());
            Assert.IsTrue(rows.All(r => r[1] == "Banking"));

            rows = Rows(Run(ops, "SELECT Name FROM Accounts WHERE Name LIKE @prefix AND Industry = @industry ORDER BY Name", "@prefix", "A%", "@industry", "Banking"));
            CollectionAssert.AreEqual(new[] { "Acme", "Apex" }, rows.Select(r => r[0]).ToArray());

            rows = Rows(Run(ops, "SELECT Name FROM Accounts WHERE Industry = @a OR Name = @b ORDER BY Name", "@a", "Retail", "@b", "Zeta"));
            CollectionAssert.AreEqual(new[] { "Bolt", "Zeta" }, rows.Select(r => r[0]).ToArray());

            rows = Rows(Run(ops, "SELECT Name FROM Accounts WHERE Industry = @a AND Name = @b OR Name = @c ORDER BY Name", "@a", "Banking", "@b", "Acme", "@c", "Bolt"));
            CollectionAssert.AreEqual(new[] { "Acme", "Bolt" }, rows.Select(r => r[0]).ToArray(), "the ANDed pair stays one choice of the OR");

            for (int i = 0; i < 30; i++)
            {
                _server.AddRecord("Accounts", new JObject(new JProperty("name", "Bulk" + i.ToString("00")), new JProperty("industry", "Energy")));
            }
            rows = Rows(Run(ops, "SELECT Name FROM Accounts WHERE Industry = @industry", "@industry", "Energy"));
            Assert.AreEqual(30, rows.Count, "the pages after the first 20 records are fetched too");
            Assert.AreEqual(5, Rows(Run(ops, "SELECT Name FROM Accounts WHERE Industry = @industry LIMIT 5", "@industry", "Energy")).Count);

            SugarcrmException error = Assert.ThrowsException<SugarcrmException>(() => Run(ops, "SELECT Name FROM Accounts WHERE Assigned_User_Name = @n", "@n", "sally"));
            StringAssert.Contains(error.Message, "Use [assigned_user_id] instead of [assigned_user_name]");
        }

        [TestMethod]
        public void CreateUpdateAndDeleteARecord()
        {
            IDataAccess ops = Ops(Connect());

            IResultSet created = Run(ops, "INSERT INTO Accounts (Name, Industry, Employees) VALUES (@name, @industry, @employees)", "@name", "Nova", "@industry", "Retail", "@employees", "12");
            Assert.AreEqual(1, created.GetRowsAffected());
            Assert.IsTrue(created.Next());
            string id = (string)created.GetValue(0);
            JObject stored = _server.GetRecord("Accounts", id);
            Assert.AreEqual("Nova", (string)stored["name"]);
            Assert.AreEqual("12", (string)stored["employees"]);

            Assert.AreEqual(1, Run(ops, "UPDATE Accounts SET Industry = @industry WHERE Id = @id", "@industry", "Energy", "@id", id).GetRowsAffected());
            Assert.AreEqual("Energy", (string)_server.GetRecord("Accounts", id)["industry"]);
            Assert.AreEqual("Nova", (string)_server.GetRecord("Accounts", id)["name"]);

            Assert.AreEqual(1, Run(ops, "DELETE FROM Accounts WHERE Id = @id", "@id", id).GetRowsAffected());
            Assert.IsNull(_server.GetRecord("Accounts", id));

            Assert.ThrowsException<SugarcrmException>(() => Run(ops, "DELETE FROM Accounts WHERE Name = @name", "@name", "Nova"));

            // The record is gone: the server answers 404 and the statements change no row.
            Assert.AreEqual(0, Run(ops, "UPDATE Accounts SET Industry = @industry WHERE Id = @id", "@industry", "Energy", "@id", id).GetRowsAffected());
            Assert.AreEqual(0, Run(ops, "DELETE FROM Accounts WHERE Id = @id", "@id", id).GetRowsAffected());
        }

        [TestMethod]
        public void ExpiredToken_IsReplacedByANewSignIn()
        {
            _server.AddRecord("Accounts", new JObject(new JProperty("name", "Acme")));
            IDataAccess ops = Ops(Connect());
            Assert.AreEqual(1, Rows(Run(ops, "SELECT Name FROM Accounts")).Count);

            // The server drops the token: the call fails once, the cached token is dropped and the call retried.
            _server.ExpireTokens();
            Assert.AreEqual(1, Rows(Run(ops, "SELECT Name FROM Accounts")).Count);
            Assert.AreEqual(2, _server.TokensIssued);

            // A token in the shared settings file older than its lifetime is not used.
            string folder = Path.Combine(Path.GetTempPath(), "sugar" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string settings = Path.Combine(folder, "OAuthSettings.txt");
            File.WriteAllText(settings, "stale-token|" + DateTime.UtcNow.AddHours(-2).ToString("o"));
            IDataAccess shared = Ops(Connect("OAuth Settings Location=" + folder));
            Assert.AreEqual(1, Rows(Run(shared, "SELECT Name FROM Accounts")).Count);
            Assert.AreEqual(3, _server.TokensIssued);
            string[] saved = File.ReadAllText(settings).Split('|');
            Assert.AreNotEqual("stale-token", saved[0]);
            Assert.IsFalse(File.Exists(settings + ".lock"));

            // A fresh token in the file is used by every connection that shares it, without signing in.
            Assert.AreEqual(1, Rows(Run(Ops(Connect("OAuth Settings Location=" + folder)), "SELECT Name FROM Accounts")).Count);
            Assert.AreEqual(3, _server.TokensIssued);
            Directory.Delete(folder, true);
        }
    }
}
