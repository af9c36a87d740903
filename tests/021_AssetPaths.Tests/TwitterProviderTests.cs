using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.Twitter;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TwitterStandIn;

namespace AssetPaths.Tests
{
    // The Twitter provider, driven through TwitterConnection/TwitterCommand against the stand-in server.
    [TestClass]
    public class TwitterProviderTests
    {
        private TwitterServer _server;
        private string _connectionString;

        [TestInitialize]
        public void StartServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Later assertions expect "me" as the author of posted and retweeted statuses.
            _server = new TwitterServer(port, "me");
            // "fuzzy" appears in 11 as "#fuzzy" and in 13 as "Fuzzy", and the search test expects
            // both. Status 12 is the only one naming @me, which the Mentions test relies on.
            _server.AddStatus(11, "alice", "Matching addresses with #fuzzy rules", new DateTime(2024, 5, 1, 9, 0, 0, DateTimeKind.Utc));
            _server.AddStatus(12, "bob", "Lunch time @me", new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc));
            _server.AddStatus(13, "me", "Fuzzy matching of names is hard", new DateTime(2024, 5, 2, 8, 30, 0, DateTimeKind.Utc));
            // List 70 is owned by me, has one member (alice) and two subscribers (bob, carol);
            // ReadLists asserts the counts 1 and 2.
            _server.AddList(70, "matchers", "me", new[] { "alice" }, new[] { "bob", "carol" });
            _server.Start();
            // A new access token per test, so the process-wide query cache never carries rows between tests.
            _connectionString = "OAuthClientId=ck;OAuthClientSecret=cs;OAuthAccessToken=at" + Guid.NewGuid().ToString("N")
                + ";OAuthAccessTokenSecret=ats;APIBaseURL=" + _server.Url;
        }

        [TestCleanup]
        public void StopServer()
        {
            _server.Dispose();
        }

        /// <summary>
        /// The whole reader is loaded into the table before the command and reader are disposed.
        /// </summary>
        private DataTable Query(TwitterConnection connection, string sql)
        {
            using (TwitterCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                DataTable table = new DataTable();
                using (DbDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        private TwitterConnection Open(string extra = "")
        {
            TwitterConnection connection = new TwitterConnection(_connectionString + extra);
            connection.Open();
            return connection;
        }

        [TestMethod]
        public void HomeTimelineAndSearch()
        {
            using (TwitterConnection connection = Open())
            {
                DataTable home = Query(connection, "SELECT ID, Text, From_User_Screen_Name, Created_At FROM Tweets ORDER BY ID");
                Assert.AreEqual(3, home.Rows.Count);
                Assert.AreEqual("11", home.Rows[0]["ID"]);
                Assert.AreEqual("Matching addresses with #fuzzy rules", home.Rows[0]["Text"]);
                Assert.AreEqual("alice", home.Rows[0]["From_User_Screen_Name"]);
                // Created_At comes back without UTC kind; DateTime equality compares ticks only,
                // so 09:00 still matches.
                Assert.AreEqual(new DateTime(2024, 5, 1, 9, 0, 0), home.Rows[0]["Created_At"]);

                // The rest of the WHERE filters the rows the timeline gave.
                DataTable bobs = Query(connection, "SELECT Text FROM Tweets WHERE From_User_Screen_Name = 'bob'");
                Assert.AreEqual(1, bobs.Rows.Count);
                Assert.AreEqual("Lunch time @me", bobs.Rows[0][0]);

                // SearchTerms goes to search/tweets.json and is reflected in the rows.
                DataTable found = Query(connection, "SELECT ID, SearchTerms FROM Tweets WHERE SearchTerms = 'fuzzy' ORDER BY ID DESC LIMIT 5");
                // Only 13 and 11 contain the term; ORDER BY ID DESC puts 13 first.
                Assert.AreEqual(2, found.Rows.Count);
                Assert.AreEqual("13", found.Rows[0]["ID"]);
                Assert.AreEqual("11", found.Rows[1]["ID"]);
                Assert.AreEqual("fuzzy", found.Rows[1]["SearchTerms"]);

                // Only status 12 mentions @me.
                DataTable mentions = Query(connection, "SELECT ID FROM Mentions");
                Assert.AreEqual(1, mentions.Rows.Count);
                Assert.AreEqual("12", mentions.Rows[0][0]);
            }
            // Without an access token nothing can be signed, and nothing is sent.
            int calls = _server.Requests;
            using (TwitterConnection unsigned = new TwitterConnection("OAuthClientId=ck;APIBaseURL=" + _server.Url))
            {
                unsigned.Open();
                StringAssert.Contains(Assert.ThrowsException<TwitterException>(() => Query(unsigned, "SELECT ID FROM Tweets")).Message, "OAuthAccessToken");
            }
            // The request count is unchanged, so the missing token was caught before any call.
            Assert.AreEqual(calls, _server.Requests);
        }
            [TestMethod]
        public void RetweetsOfMeRowsCarryTheNextPageToken()
        {
            // 150 retweeted statuses of the signed-in user: more than one page of 100.
            for (long id = 1000; id < 1150; id++)
                _server.AddStatus(id, "me", "status " + id)["retweet_count"] = 1;
            using (TwitterConnection connection = Open())
            {
                // The first page holds 100 rows, newest first; each row's NextPageToken reads the page after it.
                DataTable first = Query(connection, "SELECT ID, NextPageToken FROM Retweets");
                // Newest first, the first page runs from 1149 down to 1050.
                Assert.AreEqual(100, first.Rows.Count);
                // Row 99 is 1050, and its token "1049" starts the next page: 1049 down to 1000
                // makes the remaining 50.
                Assert.AreEqual("1049", first.Rows[99]["NextPageToken"]);
                Assert.AreEqual(50, Query(connection, "SELECT ID FROM Retweets WHERE NextPageToken = '1049'").Rows.Count);
            }
        }

        [TestMethod]
        public void RetweetAndDestroyStatus()
        {
            using (TwitterConnection connection = Open())
            using (TwitterCommand command = connection.CreateCommand())
            {
                // An insert with RetweetId retweets; the new status is the last result.
                command.CommandText = "INSERT INTO Tweets (RetweetId) VALUES (@id)";
                command.Parameters.AddWithValue("@id", "11");
                // Retweeting raises status 11's retweet_count from 0 to 1.
                Assert.AreEqual(1, command.ExecuteNonQuery());
                string retweetId = (string)connection.GetLastResult()["ID"];
                Assert.AreEqual(1, (int)_server.GetStatus(11)["retweet_count"]);
                Assert.AreEqual("RT @alice: Matching addresses with #fuzzy rules", (string)_server.GetStatus(long.Parse(retweetId))["full_text"]);
                Assert.AreEqual("11", Query(connection, "SELECT Retweeted_Status_Id FROM Tweets WHERE ID = '" + retweetId + "'").Rows[0][0]);

                // Retweeting twice is refused by the service, and the reply's message reaches the caller.
                DbException twice = Assert.ThrowsException<TwitterException>(() => command.ExecuteNonQuery());
                StringAssert.Contains(twice.Message, "already retweeted");

                // The DELETE text has no parameters, so the old @id must not stay bound.
                command.Parameters.Clear();
                command.CommandText = "DELETE FROM Tweets WHERE ID = '" + retweetId + "'";
                Assert.AreEqual(1, command.ExecuteNonQuery());
                Assert.IsNull(_server.GetStatus(long.Parse(retweetId)));

                // Another user's status cannot be destroyed; a missing id is refused before any call.
                command.CommandText = "DELETE FROM Tweets WHERE ID = '12'";
                StringAssert.Contains(Assert.ThrowsException<TwitterException>(() => command.ExecuteNonQuery()).Message, "another user");
                int calls = _server.Requests;
                command.CommandText = "DELETE FROM Tweets WHERE Text = 'x'";
                StringAssert.Contains(Assert.ThrowsException<TwitterException>(() => command.ExecuteNonQuery()).Message, "'id' is required");
                // No request was sent, because an id-less delete is rejected locally.
                Assert.AreEqual(calls, _server.Requests);
                // The refused delete left another user's status in place.
                Assert.IsNotNull(_server.GetStatus(12));
            }
        }

        [TestMethod]
        public void PostANewTweet()
        {
            using (TwitterConnection connection = Open())
            using (TwitterCommand command = connection.CreateCommand())
            {
                // An insert without RetweetId posts the text as a new status of the signed-in user.
                command.CommandText = "INSERT INTO Tweets (Text) VALUES ('Posting through the provider')";
                Assert.AreEqual(1, command.ExecuteNonQuery());
                string id = (string)connection.GetLastResult()["ID"];
                DataTable posted = Query(connection, "SELECT Text, From_User_Screen_Name FROM Tweets WHERE ID = '" + id + "'");
                Assert.AreEqual("Posting through the provider", posted.Rows[0]["Text"]);
                Assert.AreEqual("me", posted.Rows[0]["From_User_Screen_Name"]);
            }
        }

        [TestMethod]
        public void ReadLists()
        {
            using (TwitterConnection connection = Open())
            {
                DataTable list = Query(connection, "SELECT ID, Name, Full_Name, Member_Count, Subscriber_Count, Owner_Screen_Name FROM Lists WHERE ID = '70'");
                Assert.AreEqual(1, list.Rows.Count);
                // Full_Name is "@" + owner + "/" + name.
                Assert.AreEqual("@me/matchers", list.Rows[0]["Full_Name"]);
                Assert.AreEqual(1, list.Rows[0]["Member_Count"]);
                Assert.AreEqual(2, list.Rows[0]["Subscriber_Count"]);
                Assert.AreEqual("me", list.Rows[0]["Owner_Screen_Name"]);

                DataTable subscribers = Query(connection, "SELECT Screen_Name FROM ListSubscribers WHERE List_Id = '70' ORDER BY Screen_Name");
                // ORDER BY Screen_Name puts bob before carol.
                CollectionAssert.AreEqual(new object[] { "bob", "carol" }, new[] { subscribers.Rows[0][0], subscribers.Rows[1][0] });

                // Tweets with a List_Id reads the list's statuses (its members' tweets).
                DataTable statuses = Query(connection, "SELECT ID FROM Tweets WHERE List_Id = '70'");
                // alice is the list's only member, so only her status 11 comes back.
                Assert.AreEqual(1, statuses.Rows.Count);
                Assert.AreEqual("11", statuses.Rows[0][0]);

                // Unknown list 99 gets a 404 from the service, and its status reaches the message.
                StringAssert.Contains(Assert.ThrowsException<TwitterException>(() => Query(connection, "SELECT ID FROM Lists WHERE ID = '99'")).Message, "HTTP 404");
            }
        }

        [TestMethod]
        public void RateLimitStatus()
        {
            // Limit 15 per 900-second window: one timeline call leaves 14, and the reset lands
            // about 900 s ahead, so it is past now + 800.
            _server.SetLimit("/statuses/home_timeline", 15, 900);
            using (TwitterConnection connection = Open())
            {
                Query(connection, "SELECT ID FROM Tweets");
                using (TwitterCommand command = connection.CreateCommand())
                {
                    command.CommandText = "GetRemainingRequests";
                    command.CommandType = CommandType.StoredProcedure;
                    // "statuses" narrows the rows to that family, so no /lists/ rows appear.
                    command.Parameters.AddWithValue("Resources", "statuses");
                    DataTable limits = new DataTable();
                    using (DbDataReader reader = command.ExecuteReader())
                        limits.Load(reader);
                    DataRow home = limits.Select("Api_Request = '/statuses/home_timeline'")[0];
                    Assert.AreEqual("15", home["Limit"]);
                    Assert.AreEqual("14", home["Remaining_Requests"]);
                    long reset = long.Parse((string)home["Reset_Time_Seconds"]);
                    Assert.IsTrue(reset > DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 800);
                    Assert.AreEqual(0, limits.Select("Api_Request LIKE '/lists/%'").Length);
                }
                // Without Resources every family is returned, /lists/show included.
                DataTable all = Query(connection, "EXEC GetRemainingRequests");
                Assert.IsTrue(all.Select("Api_Request = '/lists/show'").Length == 1);
            }
        }

        [TestMethod]
        public void RateLimitReply()
        {
            // One search per 3-second window: the first query spends it and the second is refused.
            _server.SetLimit("/search/tweets", 1, 3);
            // With MaxRateLimitDelay=0 nothing waits, so the 429 reaches the caller.
            using (TwitterConnection connection = Open(";MaxRateLimitDelay=0"))
            {
                Query(connection, "SELECT ID FROM Tweets WHERE SearchTerms = 'fuzzy'");
                TwitterException refused = Assert.ThrowsException<TwitterException>(() => Query(connection, "SELECT ID FROM Tweets WHERE SearchTerms = 'fuzzy'"));
                StringAssert.Contains(refused.Message, "HTTP 429: Rate limit exceeded");
            }
            // Within MaxRateLimitDelay the call waits for the window's reset and is sent again.
            int calls = _server.Requests;
            // The reset, at most 3 s away, falls within the 5 s allowed, so the call waits and is
            // sent again.
            using (TwitterConnection connection = Open(";MaxRateLimitDelay=5"))
                Assert.AreEqual(2, Query(connection, "SELECT ID FROM Tweets WHERE SearchTerms = 'fuzzy'").Rows.Count);
            Assert.AreEqual(calls + 2, _server.Requests, "refused once, then sent again after the reset");
        }

        [TestMethod]
        public void CacheQueryIntoCacheDatabase()
        {
            string file = Path.Combine(Path.GetTempPath(), "twitter-cache-" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (TwitterConnection connection = Open(";CacheLocation=" + file))
                using (TwitterCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CACHE SELECT * FROM Tweets";
                    // The sync reports the 3 rows written.
                    Assert.AreEqual(3, command.ExecuteNonQuery());
                    // A second sync merges by the key: a changed status is replaced, a new one added.
                    _server.AddStatus(14, "carol", "New one");
                    _server.GetStatus(12)["full_text"] = "Lunch moved @me";
                    // Rows merge on ID: 12 is replaced and 14 added, giving 4 rows rather than 7.
                    Assert.AreEqual(4, command.ExecuteNonQuery());
                }
                using (var sqlite = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + file))
                {
                    sqlite.Open();
                    DataTable cached = new DataTable();
                    using (var read = sqlite.CreateCommand())
                    {
                        read.CommandText = "SELECT ID, Text, From_User_Screen_Name, Retweet_Count FROM Tweets ORDER BY ID";
                        using (var reader = read.ExecuteReader())
                            cached.Load(reader);
                    }
                    Assert.AreEqual(4, cached.Rows.Count);
                    // Ordered by ID, row 1 is status 12.
                    Assert.AreEqual("Lunch moved @me", cached.Rows[1]["Text"]);
                    Assert.AreEqual("carol", cached.Rows[3]["From_User_Screen_Name"]);
                    using (var tables = sqlite.CreateCommand())
                    {
                        tables.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                        // Only the Tweets table is left in the cache file.
                        Assert.AreEqual(1L, Convert.ToInt64(tables.ExecuteScalar()), "the temporary and backup tables are dropped");
                    }
                }
            }
            finally
            {
                // The cache file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [TestMethod]
        public void QueryCache()
        {
            using (TwitterConnection connection = Open(";CacheQueryResult=true"))
            {
                DataTable first = Query(connection, "SELECT ID, Text FROM Tweets WHERE From_User_Screen_Name = 'alice'");
                Assert.AreEqual(1, first.Rows.Count);
                int calls = _server.Requests;
                // Answered from the SQLite copy of the table: no call to the service.
                DataTable second = Query(connection, "SELECT ID, Text FROM Tweets WHERE From_User_Screen_Name = 'bob'");
                Assert.AreEqual(calls, _server.Requests);
                Assert.AreEqual(1, second.Rows.Count);
                Assert.AreEqual("Lunch time @me", second.Rows[0]["Text"]);
                // A column the cached table lacks (an input) is read live.
                Assert.AreEqual(1, Query(connection, "SELECT ID FROM Tweets WHERE List_Id = '70'").Rows.Count);
                Assert.IsTrue(_server.Requests > calls);
            }
        }
    }
}
