using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvdeFen.Sql;
using FacebookConnector;
using GraphApiStandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace FacebookConnector.Tests
{
    // The Facebook operations, driven through the registry's data access chain against the Graph API stand-in.
    [TestClass]
    public class FacebookOperationsTests
    {
        private GraphApiServer _server;

        [TestInitialize]
        public void StartServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new GraphApiServer(port);
            _server.AddToken("tok", "user1");
            _server.AddApp("app1", "secret1");
            _server.Put(JObject.Parse("{'id':'user1','name':'Ann'}"));
            _server.Put(JObject.Parse("{'id':'page1','name':'Bakery','category':'Food','fan_count':42}"));
            _server.Put(JObject.Parse("{'id':'page2','name':'Garage','category':'Cars','fan_count':7}"));
            for (int i = 1; i <= 5; i++)
            {
                _server.AddToEdge("page1", "feed", JObject.Parse("{'id':'page1_p" + i + "','message':'post " + i + "','created_time':'2024-01-0" + i + "T10:00:00+0000','from':{'name':'Bakery','id':'page1'}}"));
            }
        }

        [TestCleanup]
        public void StopServer()
        {
            _server.Dispose();
        }

        private IDataAccess Ops(string properties = "OAuthAccessToken=tok;")
        {
            IDataAccess ops = OperationRegistry.CreateDataAccess(DataAccessOptions.EnhancedQuery);
            ops.SetConnection(new ApiConnection("GraphURL=" + _server.BaseUrl + ";OAuthClientId=app1;OAuthClientSecret=secret1;" + properties));
            return ops;
        }

        private static List<Dictionary<string, object>> Rows(IResultSet rs)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            ColumnInfo[] columns = rs.GetMetadata();
            while (rs.Next())
            {
                Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < columns.Length; i++) row[columns[i].GetColumnName()] = rs.GetValue(i);
                rows.Add(row);
            }
            return rows;
        }

        private static IResultSet Sql(IDataAccess ops, string sql, params object[] parameters)
        {
            QueryParameterCollection collection = new QueryParameterCollection();
            for (int i = 0; i < parameters.Length; i += 2)
            {
                collection.Add(new QueryParameter((string)parameters[i], (int)System.Data.DbType.String, parameters[i + 1]));
            }
            return ops.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql)), collection, -1);
        }

        private static FacebookException Catch(Action action)
        {
            try
            {
                action();
            }
            catch (FacebookException ex)
            {
                return ex;
            }
            Assert.Fail("No error was raised.");
            return null;
        }

        private static IResultSet Exec(IDataAccess ops, string text)
        {
            return ops.ExecuteQuery(new SQLQuery(new SqlParser(text, null, StatementType.UNKNOWN)), null, -1);
        }

        [TestMethod]
        public void QueryPagePosts_FollowsEveryPage_AndSignsEachRequest()
        {
            List<Dictionary<string, object>> rows = Rows(Sql(Ops("OAuthAccessToken=tok;Pagesize=2"), "SELECT Id, Message, FromName, Target FROM Posts WHERE Target = @t", "@t", "page1"));

            CollectionAssert.AreEqual(new[] { "post 1", "post 2", "post 3", "post 4", "post 5" }, rows.Select(r => (string)r["Message"]).ToArray());
            Assert.AreEqual("page1_p3", rows[2]["Id"]);
            Assert.AreEqual("Bakery", rows[0]["FromName"]);
            Assert.AreEqual("page1", rows[4]["Target"]);
            List<string> requests = _server.Requests;
            Assert.AreEqual(3, requests.Count(r => r.StartsWith("GET /v2.2/page1/feed")), string.Join("\n", requests));
            Assert.IsTrue(requests.All(r => r.Contains("appsecret_proof=")), string.Join("\n", requests));
            Assert.IsTrue(requests[0].Contains("limit=2") && requests[0].Contains("fields=id%2Cmessage%2Cfrom"), requests[0]);

            // With a WHERE clause the LIMIT is not sent to the API: the rows stop at the limit.
            rows = Rows(Sql(Ops("OAuthAccessToken=tok;Pagesize=2"), "SELECT Id FROM Posts WHERE Target = 'page1' LIMIT 3"));
            Assert.AreEqual(3, rows.Count);
            Assert.AreEqual(5, _server.Requests.Count(r => r.StartsWith("GET /v2.2/page1/feed")));
        }

        [TestMethod]
        public void AuthenticateAsPage_QueriesWithThePageToken()
        {
            _server.AddToEdge("user1", "accounts", JObject.Parse("{'id':'page1','username':'Bakery','access_token':'pagetok'}"));
            _server.AddToken("pagetok", "page1");

            Assert.AreEqual(5, Rows(Sql(Ops("OAuthAccessToken=tok;AuthenticateAsPage=bakery"), "SELECT Id FROM Posts WHERE Target = 'page1'")).Count);
            List<string> requests = _server.Requests;
            StringAssert.StartsWith(requests[0], "GET /v2.2/me/accounts/?fields=username%2Cid%2Caccess_token");
            StringAssert.Contains(requests[1], "access_token=pagetok");

            FacebookException error = Catch(() => Sql(Ops("OAuthAccessToken=tok;AuthenticateAsPage=garage"), "SELECT Id FROM Posts WHERE Target = 'page1'"));
            StringAssert.Contains(error.Message, "Unable to authenticate as garage");
        }

        [TestMethod]
        public void PagesIdIn_IsSplitIntoOneRequestPerId()
        {
            List<Dictionary<string, object>> rows = Rows(Sql(Ops(), "SELECT Id, Name, Likes FROM Pages WHERE Id IN ('page1', 'page2')"));

            CollectionAssert.AreEqual(new[] { "Bakery", "Garage" }, rows.Select(r => (string)r["Name"]).ToArray());
            Assert.AreEqual("42", rows[0]["Likes"]);
            Assert.AreEqual(1, _server.Requests.Count(r => r.StartsWith("GET /v2.2/page1/?")));
            Assert.AreEqual(1, _server.Requests.Count(r => r.StartsWith("GET /v2.2/page2/?")));
        }

        [TestMethod]
        public void ReadInsights_ByTargetMetricAndPeriod()
        {
            _server.AddToEdge("page1", "insights", JObject.Parse(@"{'id':'page1/insights/page_fans/day','name':'page_fans','period':'day','title':'Fans','description':'Total fans',
                'values':[{'value':10,'end_time':'2024-01-02T08:00:00+0000'},{'value':12,'end_time':'2024-01-03T08:00:00+0000'}]}"));
            _server.AddToEdge("page1", "insights", JObject.Parse(@"{'id':'page1/insights/page_views/day','name':'page_views','period':'day','description':'Views',
                'values':[{'value':99,'end_time':'2024-01-03T08:00:00+0000'}]}"));

            List<Dictionary<string, object>> rows = Rows(Sql(Ops(), "SELECT * FROM Insights WHERE Target = 'page1' AND InsightName = 'Page_Fans' AND Period = 'day'"));

            Assert.AreEqual(1, rows.Count);
            Assert.AreEqual("Total fans", rows[0]["Description"]);
            Assert.AreEqual("12", rows[0]["Value"]);
            Assert.AreEqual("2024-01-02 +00:00", rows[0]["EndTime"]);
            Assert.AreEqual("page1", rows[0]["Target"]);
            Assert.AreEqual("1", rows[0]["RowNumber"]);
            string request = _server.Requests.Single();
            Assert.IsTrue(request.StartsWith("GET /v2.2/page1/insights/?") && request.Contains("metric=page_fans") && request.Contains("period=day"), request);
        }

        [TestMethod]
        public void PostUpdateAndDeleteAPost()
        {
            _server.AddToEdge("page1", "feed", JObject.Parse("{'id':'page1_1','message':'seeded'}"));
            IDataAccess ops = Ops();
            IResultSet inserted = Sql(ops, "INSERT INTO Posts (Target, Message) VALUES ('page1', @m)", "@m", "Fresh bread & cake");
            string id = (string)Rows(inserted).Single()["Id"];
            Assert.AreEqual("Fresh bread & cake", (string)_server.Get(id)["message"]);
            Assert.AreEqual("seeded", (string)_server.Get("page1_1")["message"], "a new post takes an id no object holds");
            Assert.IsTrue(_server.Requests.Last().StartsWith("POST /v2.2/page1/feed?"));

            Assert.AreEqual(1, Sql(ops, "UPDATE Posts SET Message = 'Sold out' WHERE Id = @id", "@id", id).GetRowsAffected());
            Assert.AreEqual("Sold out", (string)_server.Get(id)["message"]);

            Assert.AreEqual(1, Sql(ops, "DELETE FROM Posts WHERE Id = @id", "@id", id).GetRowsAffected());
            Assert.IsNull(_server.Get(id));
            Assert.IsTrue(_server.Requests.Last().StartsWith("DELETE /v2.2/" + id + "?access_token=tok&appsecret_proof="));

            Exception error = Catch(() => Sql(ops, "DELETE FROM Posts WHERE Id = @id", "@id", id));
            StringAssert.Contains(error.Message, "does not exist");
        }

        [TestMethod]
        public void UploadAPhotoFromALocalFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5, 6 });
            try
            {
                List<Dictionary<string, object>> rows = Rows(Exec(Ops(), "EXEC UploadPhoto Target = 'page1', FileSource = '" + file + "', Caption = 'Sunset'"));

                JObject photo = _server.Get((string)rows.Single()["id"]);
                Assert.AreEqual("Sunset", (string)photo["caption"]);
                Assert.AreEqual("True", (string)photo["published"]);
                Assert.AreEqual(10, (int)photo["source_bytes"]);
                Assert.IsNotNull(rows[0]["post_id"]);
                Assert.IsTrue(_server.Requests.Single().StartsWith("POST /v2.2/page1/photos?access_token=tok"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void AuthUrl_ThenTokenByCode_AndLongLivedExchange()
        {
            IDataAccess ops = Ops("");
            string url = (string)Rows(Exec(ops, "EXEC GetOAuthAuthorizationURL CallbackUrl = 'http://localhost:8080', Permissions = 'pages_show_list', State = 'xyz'")).Single()["URL"];
            Assert.AreEqual(_server.BaseUrl + "v2.2/dialog/oauth?client_id=app1&redirect_uri=http%3A%2F%2Flocalhost%3A8080%2F&scope=pages_show_list&state=xyz", url);

            _server.AddCode("code1", "user1");
            Dictionary<string, object> token = Rows(Exec(ops, "EXEC GetOAuthAccessToken AuthMode = 'WEB', Verifier = 'code1', CallbackUrl = 'http://localhost:8080'")).Single();
            StringAssert.StartsWith((string)token["OAuthAccessToken"], "SL");
            Assert.AreEqual("3600", token["ExpiresIn"]);
            StringAssert.Contains(_server.Requests.Last(), "POST /v2.2/oauth/access_token");

            _server.AddCode("code2", "user1");
            token = Rows(Exec(ops, "EXEC GetOAuthAccessToken AuthMode = 'WEB', Verifier = 'code2', Extend_Access_Token = 'true'")).Last();
            StringAssert.StartsWith((string)token["OAuthAccessToken"], "LL");
            Assert.AreEqual("5184000", token["ExpiresIn"]);

            // Extend_Access_Token = false keeps the short-lived token.
            _server.AddCode("code3", "user1");
            token = Rows(Exec(ops, "EXEC GetOAuthAccessToken AuthMode = 'WEB', Verifier = 'code3', Extend_Access_Token = 'false'")).Single();
            StringAssert.StartsWith((string)token["OAuthAccessToken"], "SL");
            Assert.AreEqual("3600", token["ExpiresIn"]);

            // A used code is refused, with the reply's message.
            Exception error = Assert.ThrowsException<WrappedException>(() => Exec(ops, "EXEC GetOAuthAccessToken AuthMode = 'WEB', Verifier = 'code1'"));
            StringAssert.Contains(error.Message, "Invalid verification code format.");
        }

        [TestMethod]
        public void AppMode_TakesTheCodeOnTheLocalListener()
        {
            _server.AddCode("code3", "user1");
            // Plays the browser: once the user has authorized, Facebook redirects it to the listener with the code.
            string page = null;
            Thread browser = new Thread(() =>
            {
                for (int i = 0; i < 100 && page == null; i++)
                {
                    try { page = new WebClient().DownloadString("http://localhost:33333/?code=code3"); }
                    catch (WebException) { Thread.Sleep(100); }
                }
            });
            browser.Start();
            Dictionary<string, object> token = Rows(Exec(Ops(""), "EXEC GetOAuthAccessToken AuthMode = 'App'")).Single();
            browser.Join();

            StringAssert.StartsWith((string)token["OAuthAccessToken"], "SL");
            StringAssert.Contains(page, "Facebook Authorization Successful!");
            StringAssert.Contains(_server.Requests.Last(), "POST /v2.2/oauth/access_token");
        }

        [TestMethod]
        public void TestConnection_AcceptsTheTokenAndRefusesABadOne()
        {
            Ops().TestConnection();
            Assert.IsTrue(_server.Requests.Single().StartsWith("GET /v2.2/me/?limit=1"));

            Exception error = Assert.ThrowsException<FacebookException>(() => Ops("OAuthAccessToken=stale").TestConnection());
            Assert.AreEqual("Could not authenticate to Facebook: Invalid OAuth access token..", error.Message);
            Assert.ThrowsException<FacebookException>(() => Ops("").TestConnection());
        }

        [TestMethod]
        public void Search_SendsTheBusinessInputValue()
        {
            EntityRecord inputs = new EntityRecord();
            foreach (string[] input in new[] { new[] { "GraphURL", _server.BaseUrl }, new[] { "Version", "2.2" }, new[] { "AccessToken", "tok" }, new[] { "SearchTerms", "Bakery" }, new[] { "business", "123456789" } })
            {
                inputs.rB(input[0], input[1]);
            }
            // The stand-in has no search endpoint: it takes the request and refuses it.
            Exception error = Assert.ThrowsException<FacebookException>(() => new IdSelector().Execute(new ParamSource(inputs, null, null)));
            StringAssert.Contains(error.Message, "Object with ID 'search' does not exist");
            StringAssert.Contains(_server.Requests.Single(), "business=123456789");
        }

        // An ad insights request on a connection whose usage always comes back at 100%.
        private class FullUsageQuery : PagedQueryBase, IOperation, IOperationInfo
        {
            public void Execute(ParamSource input) { input.TS("throttlepercent", "1"); input.ea(); }
            public string GetDescription() { return ""; }
            public void AddRow(EntityRecord record) { Results.Add(((IRowAdapter)record).K()); }
        }

        [TestMethod]
        public void Throttle_WaitsAgainInEachWindowWhileUsageStaysHigh()
        {
            KeyValueStore<string, object> objects = new KeyValueStore<string, object>();
            objects.P("connection", new ApiConnection("OAuthAccessToken=" + Guid.NewGuid().ToString("N") + ";ThrottleSeconds=2"));
            FullUsageQuery query = new FullUsageQuery();
            query.Initialize(new ParamSource(null, objects, null));
            query.ExecuteThrottled(query, new EntityRecord(), query);
            query.ExecuteThrottled(query, new EntityRecord(), query);   // waits out the first window

            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            query.ExecuteThrottled(query, new EntityRecord(), query);
            Assert.IsTrue(watch.ElapsedMilliseconds >= 900, "the third request waited " + watch.ElapsedMilliseconds + " ms");
        }

        [TestMethod]
        public void ApiErrorReply_IsRaisedWithItsMessageAndCode()
        {
            FacebookException error = Catch(() => Sql(Ops(), "SELECT Id FROM Posts WHERE Target = 'nope'"));
            StringAssert.Contains(error.Message, "Object with ID 'nope' does not exist");
            Assert.AreEqual("100", error.GetCode());

            // A wrong app secret gives a wrong appsecret_proof, which the API refuses.
            error = Catch(() => Sql(Ops("OAuthAccessToken=tok;OAuthClientSecret=other"), "SELECT Id FROM Posts WHERE Target = 'page1'"));
            StringAssert.Contains(error.Message, "appsecret_proof");
        }
    }
}
