using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.JSON;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonOperations.Tests
{
    [TestClass]
    public class JsonProviderTests
    {
        private const string People = "{\"people\":[" +
            "{\"name\":\"Ann\",\"age\":41,\"active\":true,\"address\":{\"city\":\"Oslo\"}}," +
            "{\"name\":\"Bob\",\"age\":29,\"active\":false,\"address\":{\"city\":\"Rome\"}}," +
            "{\"name\":\"Cid\",\"age\":35,\"active\":true,\"address\":{\"city\":\"Lima\"},\"note\":\"x\"}]}";

        private string dir;

        [TestInitialize]
        public void Init()
        {
            dir = Path.Combine(Path.GetTempPath(), "json017_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        [TestCleanup]
        public void Cleanup()
        {
            Directory.Delete(dir, true);
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static List<string> Rows(JSONConnection conn, string sql)
        {
            var rows = new List<string>();
            using (var cmd = new JSONCommand(sql, conn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "<null>" : Convert.ToString(reader.GetValue(i)))));
            }
            return rows;
        }

        /// <summary>A loopback HTTP server for the test: answers each request with the handler's (status, body).</summary>
        private sealed class LocalHttp : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Thread thread;
            public readonly string Url;
            public readonly List<string> Seen = new List<string>();

            public LocalHttp(Func<HttpListenerRequest, string, Tuple<int, string>> handler)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                thread = new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        try { ctx = listener.GetContext(); } catch { return; }
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        lock (Seen) Seen.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " auth=" + ctx.Request.Headers["Authorization"] + " body=" + body);
                        var reply = handler(ctx.Request, body);
                        byte[] data = Encoding.UTF8.GetBytes(reply.Item2);
                        ctx.Response.StatusCode = reply.Item1;
                        ctx.Response.ContentType = "application/json";
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                        ctx.Response.Close();
                    }
                });
                thread.IsBackground = true;
                thread.Start();
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        [TestMethod]
        public void SelectsFromFileWithJsonPath_FilterOrderAndTypes()
        {
            string file = WriteFile("people.json", People);
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.people"))
            {
                conn.Open();
                CollectionAssert.AreEqual(new[] { "Ann|41|Oslo", "Cid|35|Lima" },
                    Rows(conn, "SELECT name, age, address_city FROM JSONData WHERE age > 30 AND active = true ORDER BY name"));
                using (var cmd = new JSONCommand("SELECT age FROM JSONData WHERE name = @n", conn))
                {
                    cmd.Parameters.AddWithValue("@n", "Bob");
                    Assert.AreEqual(29, cmd.ExecuteScalar());
                }
                CollectionAssert.AreEqual(new[] { "Cid" }, Rows(conn, "SELECT name FROM JSONData WHERE note IS NOT NULL"));
            }
        }

        [TestMethod]
        public void SelectsOverHttpWithBasicAuth()
        {
            using (var http = new LocalHttp((req, body) => req.Headers["Authorization"] == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("u:p"))
                ? Tuple.Create(200, People) : Tuple.Create(401, "{}")))
            {
                using (var conn = new JSONConnection("URI=" + http.Url + "people.json;JSONPath=/json/people;User=u;Password=p;AuthScheme=BASIC"))
                {
                    conn.Open();
                    CollectionAssert.AreEqual(new[] { "Bob|Rome" }, Rows(conn, "SELECT name, address_city FROM JSONData WHERE age < 30"));
                }
                using (var conn = new JSONConnection("URI=" + http.Url + "people.json;JSONPath=/json/people;User=u;Password=wrong"))
                {
                    conn.Open();
                    var e = Assert.ThrowsException<ProviderException>(() => Rows(conn, "SELECT name FROM JSONData"));
                    StringAssert.Contains(e.Message, "401");
                }
            }
        }

        [TestMethod]
        public void ListsTablesAndColumnsWithInferredTypes()
        {
            string file = WriteFile("people.json", People);
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.people"))
            {
                conn.Open();
                DataTable tables = conn.GetSchema("Tables");
                CollectionAssert.AreEqual(new[] { "JSONData" }, tables.Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]).ToArray());
                DataTable columns = conn.GetSchema("Columns");
                var types = columns.Rows.Cast<DataRow>().ToDictionary(r => (string)r["COLUMN_NAME"], r => (string)r["DATA_TYPE"]);
                Assert.AreEqual("integer", types["age"]);
                Assert.AreEqual("boolean", types["active"]);
                Assert.AreEqual("string", types["name"]);
                Assert.AreEqual("string", types["address_city"]);
                Assert.IsTrue(types.ContainsKey("note"), "a column only later rows hold is listed");
                CollectionAssert.Contains(Rows(conn, "SELECT TableName, ColumnName, DataTypeName FROM sys_tablecolumns"), "JSONData|age|integer");
            }
            using (var conn = new JSONConnection("URI=" + WriteFile("none.json", "{\"people\":[]}") + ";JSONPath=$.people"))
            {
                conn.Open();
                Assert.AreEqual(0, conn.GetSchema("Columns").Rows.Count, "a document without rows has no columns");
                Assert.AreEqual(0, Rows(conn, "SELECT * FROM JSONData").Count);
            }
        }

        [TestMethod]
        public void WritesSchemaFileAndQueriesThroughIt()
        {
            string file = WriteFile("people.json", People);
            string schemas = Path.Combine(dir, "schemas");
            Directory.CreateDirectory(schemas);
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.people"))
            {
                conn.Open();
                var r = Rows(conn, "EXEC CreateSchema TableName='people', FileLocation='" + schemas + "'");
                CollectionAssert.AreEqual(new[] { "Success" }, r);
            }
            string rsd = File.ReadAllText(Path.Combine(schemas, "people.rsd"));
            StringAssert.Contains(rsd, "other:xPath=\"address/city\"");
            StringAssert.Contains(rsd, "<rsb:set attr=\"RepeatElement\" value=\"$.people\" />");

            using (var conn = new JSONConnection("Location=" + schemas))
            {
                conn.Open();
                CollectionAssert.AreEqual(new[] { "people" }, conn.GetSchema("Tables").Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]).ToArray());
                CollectionAssert.AreEqual(new[] { "Ann|Oslo", "Bob|Rome", "Cid|Lima" }, Rows(conn, "SELECT name, address_city FROM people ORDER BY name"));
            }
        }

        [TestMethod]
        public void TestsTheConnection()
        {
            using (var http = new LocalHttp((req, body) => req.Url.AbsolutePath == "/ok.json" ? Tuple.Create(200, "{\"a\":1}") : Tuple.Create(404, "no")))
            {
                using (var conn = new JSONConnection("URI=" + http.Url + "ok.json"))
                    conn.TestConnection();
                using (var conn = new JSONConnection("URI=" + http.Url + "missing.json"))
                {
                    var e = Assert.ThrowsException<ProviderException>(() => conn.TestConnection());
                    StringAssert.Contains(e.Message, "404");
                    Assert.AreEqual(ConnectionState.Closed, conn.State);
                }
            }
        }

        [TestMethod]
        public void GetsOAuthTokenAndSendsIt()
        {
            using (var http = new LocalHttp((req, body) =>
            {
                if (req.Url.AbsolutePath == "/token")
                    return body.Contains("grant_type=client_credentials") && req.Headers["Authorization"] == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("cid:csecret"))
                        ? Tuple.Create(200, "{\"access_token\":\"tok123\",\"expires_in\":3600,\"refresh_token\":\"ref9\",\"token_type\":\"bearer\"}")
                        : Tuple.Create(400, "{\"error\":\"invalid_client\"}");
                return req.Headers["Authorization"] == "Bearer tok123" ? Tuple.Create(200, People) : Tuple.Create(401, "{}");
            }))
            {
                string token;
                using (var conn = new JSONConnection("OAuthClientId=cid;OAuthClientSecret=csecret;OAuthAccessTokenURL=" + http.Url + "token;OAuthVersion=2.0"))
                {
                    conn.Open();
                    using (var cmd = new JSONCommand("EXEC GetOAuthAccessToken GrantType='CLIENT'", conn))
                    using (var reader = cmd.ExecuteReader())
                    {
                        Assert.IsTrue(reader.Read());
                        token = (string)reader["OAuthAccessToken"];
                        Assert.AreEqual("3600", reader["ExpiresIn"]);
                        Assert.AreEqual("ref9", reader["OAuthRefreshToken"]);
                        Assert.AreEqual("bearer", reader["OAuthParam:token_type"]);
                    }
                    Assert.AreEqual("tok123", token);
                }
                using (var conn = new JSONConnection("OAuthClientId=cid;OAuthClientSecret=bad;OAuthAccessTokenURL=" + http.Url + "token"))
                {
                    conn.Open();
                    Assert.ThrowsException<ProviderException>(() => Rows(conn, "EXEC GetOAuthAccessToken GrantType='CLIENT'"));
                }
                using (var conn = new JSONConnection("URI=" + http.Url + "people.json;JSONPath=$.people;AuthScheme=OAuth;OAuthAccessToken=" + token))
                {
                    conn.Open();
                    Assert.AreEqual(3, Rows(conn, "SELECT name FROM JSONData").Count);
                }
            }
        }

        [TestMethod]
        public void FillsDataTableThroughDataAdapter()
        {
            string file = WriteFile("people.json", People);
            var table = new DataTable();
            using (var adapter = new JSONDataAdapter("SELECT name, age FROM JSONData WHERE active = true", "URI=" + file + ";JSONPath=$.people"))
                Assert.AreEqual(2, adapter.Fill(table));
            Assert.AreEqual(typeof(int), table.Columns["age"].DataType);
            CollectionAssert.AreEqual(new[] { "Ann", "Cid" }, table.Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToArray());
        }

        [TestMethod]
        public void MalformedJsonIsAnError()
        {
            string file = WriteFile("bad.json", "{\"people\":[{\"name\":\"Ann\",}");
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.people"))
            {
                conn.Open();
                var e = Assert.ThrowsException<ProviderException>(() => Rows(conn, "SELECT * FROM JSONData"));
                StringAssert.Contains(e.Message, "malformed");
            }
        }

        [TestMethod]
        public void UnknownTableIsAnError()
        {
            string file = WriteFile("people.json", People);
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.people"))
            {
                conn.Open();
                var e = Assert.ThrowsException<ProviderException>(() => Rows(conn, "SELECT * FROM Nope"));
                StringAssert.Contains(e.Message, "The table Nope does not exist.");
            }
        }

        private static List<DataRow2> Run(JSONConnection conn, string operation, params string[] inputs)
        {
            var row = new DataRow2();
            for (int i = 0; i < inputs.Length; i += 2)
                row.AddValue(inputs[i], inputs[i + 1]);
            return conn.ajw.RunCommand(operation, row, null);
        }

        [TestMethod]
        public void HandleReaderOpensLoopsMapsAndCloses()
        {
            string file = WriteFile("people.json", People);
            using (var conn = new JSONConnection(""))
            {
                conn.Open();
                string handle = Run(conn, "MELMETRO.JSONPROVIDEROPS.OPEN", "uri", file)[0].PG("handle");
                var nodes = Run(conn, "MELMETRO.JSONPROVIDEROPS.LOOP", "handle", handle, "jsonpath", "/json/people/");
                CollectionAssert.AreEqual(new[] { "/json/people/[1]|[1]|OBJECT", "/json/people/[2]|[2]|OBJECT", "/json/people/[3]|[3]|OBJECT" },
                    nodes.Select(r => r.PG("jsonpath") + "|" + r.PG("name") + "|" + r.PG("type")).ToArray());
                var mapped = Run(conn, "MELMETRO.JSONPROVIDEROPS.MAP", "handle", handle, "repeatelement", "/json/people/", "map:who", "name", "map:town", "address/city");
                CollectionAssert.AreEqual(new[] { "Ann@Oslo", "Bob@Rome", "Cid@Lima" }, mapped.Select(r => r.PG("who") + "@" + r.PG("town")).ToArray());
                Run(conn, "MELMETRO.JSONPROVIDEROPS.CLOSEHANDLE", "handle", handle);
                var e = Assert.ThrowsException<ReaderException>(() => Run(conn, "MELMETRO.JSONPROVIDEROPS.LOOP", "handle", handle, "jsonpath", "/json/people/"));
                StringAssert.Contains(e.Message, "invalid");
            }
        }

        [TestMethod]
        public void ErrorMessageAtErrorMsgXPathIsThrown()
        {
            const string reply = "{\"error\":\"quota used up\"}";
            using (var conn = new JSONConnection(""))
            {
                conn.Open();
                var e = Assert.ThrowsException<OperationException>(() => Run(conn, "MELMETRO.JSONPROVIDEROPS.SYSTABLECOLUMNS", "text", reply, "errormsgxpath", "/json/error"));
                StringAssert.Contains(e.Message, "quota used up");
                var inputs = new DataRow2();
                inputs.AddValue("text", reply);
                inputs.AddValue("errormsgxpath", "/json/error");
                e = Assert.ThrowsException<OperationException>(() => new JsonRequestOperation().Execute(new CommandContext(conn.ajw, inputs)));
                StringAssert.Contains(e.Message, "quota used up");
            }
        }

        [TestMethod]
        public void LoopReadsTextWithoutUri()
        {
            using (var conn = new JSONConnection(""))
            {
                conn.Open();
                var nodes = Run(conn, "MELMETRO.JSONPROVIDEROPS.LOOP", "text", People, "jsonpath", "/json/people/");
                CollectionAssert.AreEqual(new[] { "[1]", "[2]", "[3]" }, nodes.Select(r => r.PG("name")).ToArray());
            }
        }

        [TestMethod]
        public void OperationWithoutMethodSendsGet()
        {
            using (var http = new LocalHttp((req, body) => Tuple.Create(200, "{\"a\":1}")))
            using (var conn = new JSONConnection(""))
            {
                conn.Open();
                Run(conn, "MELMETRO.JSONPROVIDEROPS.TESTCONNECTION", "uri", http.Url + "ok.json");
                StringAssert.StartsWith(http.Seen.Single(), "GET /ok.json");
            }
        }

        [TestMethod]
        public void ReadsUnsignedValuesAboveTheSignedRange()
        {
            string file = WriteFile("ports.json", "{\"rows\":[{\"port\":40000,\"size\":3000000000,\"huge\":18000000000000000000}]}");
            using (var conn = new JSONConnection("URI=" + file + ";JSONPath=$.rows"))
            {
                conn.Open();
                using (var cmd = new JSONCommand("SELECT port, size, huge FROM JSONData", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    Assert.IsTrue(reader.Read());
                    Assert.AreEqual((ushort)40000, reader.GetUInt16(0));
                    Assert.AreEqual((ushort)40000, reader.GetUInt16("port"));
                    Assert.AreEqual(3000000000u, reader.GetUInt32(1));
                    Assert.AreEqual(3000000000u, reader.GetUInt32("size"));
                    Assert.AreEqual(18000000000000000000ul, reader.GetUInt64("huge"));
                }
            }
        }
    }
}
