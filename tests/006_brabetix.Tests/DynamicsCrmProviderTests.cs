using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.DynamicsCRM;
using DynamicsCrmStandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DynamicsCrmProvider.Tests
{
    [TestClass]
    public class DynamicsCrmProviderTests
    {
        private OrganizationService service;
        private string acme;

        [TestInitialize]
        public void Start()
        {
            service = new OrganizationService(0, "crmuser", "secret");
            service.Define("account", "Account", "accountid:Uniqueidentifier", "name:String", "accountnumber:String", "numberofemployees:Integer",
                "statecode:State:0=Active:1=Inactive", "statuscode:Status:1=Active:2=Inactive");
            service.Define("contact", "Contact", "contactid:Uniqueidentifier", "fullname:String", "accountnumber:String", "city:String");
            acme = service.Add("account", new Dictionary<string, object> { { "name", "Acme" }, { "accountnumber", "A1" }, { "numberofemployees", "120" }, { "statecode", "0" }, { "statuscode", "1" } });
            service.Add("account", new Dictionary<string, object> { { "name", "Globex" }, { "accountnumber", "A2" }, { "numberofemployees", "45" }, { "statecode", "0" }, { "statuscode", "1" } });
            service.Add("account", new Dictionary<string, object> { { "name", "Initech" }, { "accountnumber", "A3" }, { "numberofemployees", "300" }, { "statecode", "0" }, { "statuscode", "1" } });
            service.Add("contact", new Dictionary<string, object> { { "fullname", "Ann Lee" }, { "accountnumber", "A1" }, { "city", "Rome" } });
            service.Add("contact", new Dictionary<string, object> { { "fullname", "Bob Ray" }, { "accountnumber", "A3" }, { "city", "Oslo" } });
            service.Add("contact", new Dictionary<string, object> { { "fullname", "Cy Dunn" }, { "accountnumber", "A1" }, { "city", "Lima" } });
            service.Start();
        }

        [TestCleanup]
        public void Stop()
        {
            service.Dispose();
        }

        private const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        // An object of one of the provider's internal classes, made through its non-public constructor.
        private static object Internal(string name)
        {
            return Activator.CreateInstance(typeof(DynamicsCRMConnection).Assembly.GetType("brabetix." + name), true);
        }

        private DynamicsCRMConnection Connect(string password = "secret")
        {
            return new DynamicsCRMConnection("Url=" + service.Url + "/TestOrg;User=crmuser;Password=" + password + ";CRMVersion=CRM2011+;AuthScheme=BASIC");
        }

        private static List<string> Rows(DynamicsCRMConnection c, string sql, params DynamicsCRMParameter[] parameters)
        {
            List<string> rows = new List<string>();
            DynamicsCRMCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            foreach (DynamicsCRMParameter p in parameters) cmd.Parameters.Add(p);
            using (DynamicsCRMDataReader r = cmd.ExecuteReader())
                while (r.Read())
                {
                    string[] values = new string[r.FieldCount];
                    for (int i = 0; i < r.FieldCount; i++) values[i] = Convert.ToString(r.GetValue(i));
                    rows.Add(string.Join("|", values));
                }
            return rows;
        }

        [TestMethod]
        public void ConnectsAndTestsTheConnection()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                c.TestConnection();
                c.Open();
                Assert.AreEqual(ConnectionState.Open, c.State);
            }
            using (DynamicsCRMConnection c = Connect("wrong"))
            {
                Exception ex = null;
                try { c.TestConnection(); } catch (Exception e) { ex = e; }
                Assert.IsNotNull(ex, "a wrong password must fail the test");
                StringAssert.Contains(ex.Message, "401");
            }
        }
    
        [TestMethod]
        public void SelectsWithWhereJoinAndOrderBy()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                CollectionAssert.AreEqual(new[] { "Initech|300", "Acme|120", "Globex|45" },
                    Rows(c, "SELECT name, numberofemployees FROM account WHERE numberofemployees > @min ORDER BY numberofemployees DESC", new DynamicsCRMParameter("min", 40)));
                CollectionAssert.AreEqual(new[] { "Acme|120" },
                    Rows(c, "SELECT name, numberofemployees FROM account WHERE numberofemployees > 40 AND (name LIKE 'A%' OR numberofemployees < 0)"));
                CollectionAssert.AreEqual(new[] { "Ann Lee|Acme", "Cy Dunn|Acme" },
                    Rows(c, "SELECT c.fullname, a.name FROM contact c INNER JOIN account a ON c.accountnumber = a.accountnumber WHERE c.city <> 'Oslo' ORDER BY c.fullname"));
            }
            // Pages of two records: every page is read.
            using (DynamicsCRMConnection c = new DynamicsCRMConnection(Connect().ConnectionString + ";Pagesize=2"))
                CollectionAssert.AreEqual(new[] { "Globex", "Acme", "Initech" }, Rows(c, "SELECT name FROM account ORDER BY numberofemployees"));
        }
    
        [TestMethod]
        public void JoinWithAWildcardPerTableReadsTheColumnsOfBoth()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                DynamicsCRMCommand cmd = c.CreateCommand();
                cmd.CommandText = "SELECT c.*, a.* FROM contact c INNER JOIN account a ON c.accountnumber = a.accountnumber WHERE c.fullname = 'Bob Ray'";
                using (DynamicsCRMDataReader r = cmd.ExecuteReader())
                {
                    Assert.IsTrue(r.Read());
                    Assert.AreEqual("Bob Ray", Convert.ToString(r["fullname"]));
                    Assert.AreEqual("Initech", Convert.ToString(r["a.name"]));
                }
            }
        }

        [TestMethod]
        public void UnqualifiedWhereColumnOfAJoinFiltersTheMainTable()
        {
            service.Define("site", "Site", "siteid:Uniqueidentifier", "sitename:String", "accountnumber:String", "city:String");
            service.Add("site", new Dictionary<string, object> { { "sitename", "North" }, { "accountnumber", "A1" }, { "city", "Paris" } });
            service.Add("site", new Dictionary<string, object> { { "sitename", "South" }, { "accountnumber", "A3" }, { "city", "Rome" } });
            using (DynamicsCRMConnection c = Connect())
            {
                CollectionAssert.AreEqual(new[] { "Ann Lee|North" },
                    Rows(c, "SELECT c.fullname, s.sitename FROM contact c INNER JOIN site s ON c.accountnumber = s.accountnumber WHERE city = 'Rome'"));
                CollectionAssert.AreEqual(new[] { "Bob Ray|South" },
                    Rows(c, "SELECT c.fullname, s.sitename FROM contact c INNER JOIN site s ON c.accountnumber = s.accountnumber WHERE sitename = 'South'"));
            }
        }

        [TestMethod]
        public void NotAroundNotLikeKeepsTheMatchingRows()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                CollectionAssert.AreEqual(new[] { "Acme" }, Rows(c, "SELECT name FROM account WHERE NOT (name NOT LIKE 'Ac%')"));
                CollectionAssert.AreEquivalent(new[] { "Acme", "Initech" }, Rows(c, "SELECT name FROM account WHERE NOT (name LIKE 'Gl%')"));
                CollectionAssert.AreEqual(new[] { "Acme" }, Rows(c, "SELECT name FROM account WHERE NOT (name LIKE 'Gl%' OR numberofemployees > 200)"));
                using (DynamicsCRMConnection q = new DynamicsCRMConnection(c.ConnectionString + ";QueryMethod=QueryExpression"))
                    try { Rows(q, "SELECT name FROM account WHERE NOT (name LIKE 'Gl%' OR numberofemployees > 200)"); } catch (DynamicsCRMException) { } // the stand-in reads FetchXML only
                StringAssert.Contains(service.Requests[service.Requests.Count - 1], "<a:Operator>LessEqual</a:Operator>");
            }
        }

        [TestMethod]
        public void ConnectionStringBuilderTakesANewStringAndAnyKeywordCase()
        {
            DynamicsCRMConnectionStringBuilder builder = new DynamicsCRMConnectionStringBuilder("User=crmuser;Timeout=30");
            builder.ConnectionString = "User=other";
            StringAssert.Contains(builder.ConnectionString, "other");
            Assert.IsFalse(builder.ConnectionString.ToLowerInvariant().Contains("timeout"), builder.ConnectionString);
            builder["BatchSize"] = 50;
            Assert.AreEqual("50", Convert.ToString(builder["BatchSize"]));
        }

        [TestMethod]
        public void ListsEntitiesAndTheirColumns()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                List<string> tables = new List<string>();
                foreach (DataRow row in c.GetSchema("Tables").Rows) tables.Add((string)row["TABLE_NAME"]);
                CollectionAssert.AreEqual(new[] { "account", "contact" }, tables);
                List<string> columns = new List<string>();
                foreach (DataRow row in c.GetSchema("Columns", new[] { null, null, "account" }).Rows)
                    columns.Add(row["COLUMN_NAME"] + ":" + row["DATA_TYPE"] + (true.Equals(row["IS_KEY"]) ? ":key" : ""));
                CollectionAssert.IsSubsetOf(new[] { "accountid:string:key", "name:string", "numberofemployees:int" }, columns);
            }
        }
    
        private static int Execute(DynamicsCRMConnection c, string sql, params DynamicsCRMParameter[] parameters)
        {
            DynamicsCRMCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            foreach (DynamicsCRMParameter p in parameters) cmd.Parameters.Add(p);
            return cmd.ExecuteNonQuery();
        }

        [TestMethod]
        public void InsertsUpdatesAndDeletesRecords()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                DynamicsCRMCommand insert = c.CreateCommand();
                insert.CommandText = "INSERT INTO account (name, accountnumber, numberofemployees) VALUES ('Umbrella', @number, 12)";
                insert.Parameters.Add(new DynamicsCRMParameter("number", "A9"));
                string id = Convert.ToString(insert.ExecuteScalar());
                Assert.IsTrue(Guid.TryParse(id, out Guid _), "the new record's id: " + id);
                CollectionAssert.AreEqual(new[] { id + "|Umbrella|12" }, Rows(c, "SELECT accountid, name, numberofemployees FROM account WHERE accountnumber = 'A9'"));

                Assert.AreEqual(1, Execute(c, "UPDATE account SET numberofemployees = 15, name = 'Umbrella Corp' WHERE accountid = @id", new DynamicsCRMParameter("id", id)));
                CollectionAssert.AreEqual(new[] { "Umbrella Corp|15" }, Rows(c, "SELECT name, numberofemployees FROM account WHERE accountnumber = 'A9'"));

                Assert.AreEqual(1, Execute(c, "DELETE FROM account WHERE accountid = '" + id + "'"));
                Assert.AreEqual(0, Rows(c, "SELECT name FROM account WHERE accountnumber = 'A9'").Count);
                Assert.AreEqual(3, service.Records["account"].Count);
            }
        }

        [TestMethod]
        public void SetStateChangesTheStateOfARecord()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                DynamicsCRMCommand cmd = c.CreateCommand();
                cmd.CommandText = "SetState";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new DynamicsCRMParameter("Table", "account"));
                cmd.Parameters.Add(new DynamicsCRMParameter("Id", acme));
                cmd.Parameters.Add(new DynamicsCRMParameter("StateCode", "1"));
                cmd.Parameters.Add(new DynamicsCRMParameter("StatusCode", "2"));
                using (DynamicsCRMDataReader r = cmd.ExecuteReader())
                {
                    Assert.IsTrue(r.Read());
                    Assert.AreEqual("true", r["success"]);
                }
                CollectionAssert.AreEqual(new[] { "Acme|Inactive|Inactive" }, Rows(c, "SELECT name, statecode, statuscode FROM account WHERE accountid = '" + acme + "'"));
            }
        }

        [TestMethod]
        public void LookupColumnsReadTheReferencedRecord()
        {
            service.Define("lead", "Lead", "leadid:Uniqueidentifier", "subject:String", "parentaccountid:Lookup");
            service.Add("lead", new Dictionary<string, object> { { "subject", "Renewal" }, { "parentaccountid", acme } });
            using (DynamicsCRMConnection c = Connect())
                CollectionAssert.AreEqual(new[] { "Renewal|" + acme + "|account|Acme" },
                    Rows(c, "SELECT subject, parentaccountid_id, parentaccountid_logicalname, parentaccountid_name FROM lead"));
        }

        [TestMethod]
        public void EmptyResultKeepsItsColumns()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                DataTable table = new DataTable();
                new DynamicsCRMDataAdapter("SELECT name, numberofemployees AS staff FROM account WHERE name = 'none'", c).Fill(table);
                Assert.AreEqual(0, table.Rows.Count);
                Assert.AreEqual(2, table.Columns.Count);
                Assert.AreEqual("name", table.Columns[0].ColumnName);
                Assert.AreEqual("staff", table.Columns[1].ColumnName);
            }
        }

        [TestMethod]
        public void PassThroughFetchXmlKeepsValuesOfARowThatOmitsAnEmptyAttribute()
        {
            // Dee Fox has no account number, so her row holds one value fewer than the collected columns.
            service.Add("contact", new Dictionary<string, object> { { "fullname", "Dee Fox" }, { "city", "Kyiv" } });
            using (DynamicsCRMConnection c = Connect())
            {
                c.Open();
                object input = Internal("CIx");
                input.GetType().GetMethod("Wl").Invoke(input, new object[] { "FetchXml",
                    "<fetch><entity name='contact'><attribute name='fullname'/><attribute name='accountnumber'/><attribute name='city'/><order attribute='fullname'/></entity></fetch>" });
                object inner = typeof(DynamicsCRMConnection).BaseType.GetField("m", Hidden).GetValue(c);
                object result = inner.GetType().GetMethod("Run", Hidden).Invoke(inner,
                    new object[] { Internal("HCe"), EvdeFen.Sql.SqlParser.Parse("SELECT * FROM contact"), null, input });
                List<string> cities = new List<string>();
                foreach (object row in (System.Collections.IEnumerable)result.GetType().GetField("rowsAsRecords", Hidden).GetValue(result))
                    if (row.GetType().GetMethod("Cn").Invoke(row, new object[] { "@isschema" }) == null)
                        cities.Add((string)row.GetType().GetMethod("Cn").Invoke(row, new object[] { "city" }));
                CollectionAssert.AreEqual(new[] { "Rome", "Oslo", "Lima", "Kyiv" }, cities);
            }
        }

        [TestMethod]
        public void CreatingAGlobalOptionSetSendsACreateOptionSetRequest()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                c.Open();
                object inner = typeof(DynamicsCRMConnection).BaseType.GetField("m", Hidden).GetValue(c);
                Type builders = inner.GetType().Assembly.GetType("brabetix.HOs");
                var set = System.Linq.Expressions.Expression.Parameter(builders);
                Delegate pick = System.Linq.Expressions.Expression.Lambda(typeof(Func<,>).MakeGenericType(builders, builders.GetMethod("Vn").ReturnType),
                    System.Linq.Expressions.Expression.Call(set, builders.GetMethod("Vn")), set).Compile();
                object input = Internal("CIx");
                foreach (string[] pair in new[] { new[] { "optionsetname", "new_size" }, new[] { "optionsetdisplayname", "Size" }, new[] { "optionvalue", "1" }, new[] { "optionlabel", "Small" }, new[] { "languageCode", "1033" } })
                    input.GetType().GetMethod("Wl").Invoke(input, pair);
                inner.GetType().GetMethod("RunVerb", Hidden).Invoke(inner, new[] { pick, input });
                StringAssert.Contains(service.Requests[service.Requests.Count - 1], "<c:OrganizationRequest i:type=\"a:CreateOptionSetRequest\">");
            }
        }

        [TestMethod]
        public void RegisteringADeviceMakesItsNameAndPassword()
        {
            // The credential file is there already, so registering stops before it posts to the live service.
            string file = System.IO.Path.GetTempFileName();
            object input = Internal("CIx");
            input.GetType().GetMethod("Wl").Invoke(input, new object[] { "devicecredentiallocation", file });
            object context = Activator.CreateInstance(typeof(DynamicsCRMConnection).Assembly.GetType("brabetix.Cvw"), Hidden | System.Reflection.BindingFlags.Public, null, new object[] { input, null, null }, null);
            object register = Internal("HJw");
            Exception ex = null;
            try { register.GetType().GetMethod("a").Invoke(register, new[] { context }); }
            catch (System.Reflection.TargetInvocationException e) { ex = e.InnerException; }
            finally { System.IO.File.Delete(file); }
            StringAssert.Contains(ex.Message, "The file already exists");
            Assert.AreEqual(24, ((string)register.GetType().GetField("device_name", Hidden).GetValue(register)).Length);
            Assert.AreEqual(24, ((string)register.GetType().GetField("device_password", Hidden).GetValue(register)).Length);
        }

        [TestMethod]
        public void ServiceDocumentOfTheOldestVersionClosesWhatItOpens()
        {
            object writer = Internal("CLa");
            writer.GetType().GetField("Y", Hidden).SetValue(writer, 2);
            object output = Internal("CIB");
            object entry = Internal("CUR");
            entry.GetType().GetMethod("Wl").Invoke(entry, new object[] { "odata:name", "account" });
            writer.GetType().GetMethod("UR").Invoke(writer, new[] { output, entry });
            writer.GetType().GetMethod("Xg").Invoke(writer, new[] { output });
            Assert.AreEqual("{\r\n\"d\" : {\r\n\"EntitySets\" : [\r\n\"account\"\r\n]\r\n}\r\n}", output.GetType().GetField("W", Hidden).GetValue(output).ToString());
        }

        [TestMethod]
        public void NamespaceDeclarationReadsAsAnXmlnsAttribute()
        {
            Type ns = typeof(DynamicsCRMConnection).Assembly.GetType("brabetix.XMLNamespace");
            Assert.AreEqual("xmlns:a=\"urn:a\"", Activator.CreateInstance(ns, "urn:a", "a").ToString());
            Assert.AreEqual("xmlns=\"urn:d\"", Activator.CreateInstance(ns, "urn:d", "xmlns").ToString());
            Assert.AreEqual("xmlns=\"urn:e\"", Activator.CreateInstance(ns, "urn:e", "").ToString());
        }

        [TestMethod]
        public void ServerFaultsReachTheCaller()
        {
            using (DynamicsCRMConnection c = Connect())
            {
                Exception ex = null;
                try { Rows(c, "SELECT name FROM nosuchentity"); } catch (Exception e) { ex = e; }
                Assert.IsInstanceOfType(ex, typeof(System.Data.Common.DbException));
                StringAssert.Contains(ex.Message, "Could not find entity 'nosuchentity'");
                ex = null;
                try { Execute(c, "DELETE FROM account WHERE accountid = '" + Guid.NewGuid() + "'"); } catch (Exception e) { ex = e; }
                Assert.IsNotNull(ex, "deleting a missing record must fail");
                StringAssert.Contains(ex.Message, "Does Not Exist");
            }
        }
    }
}
