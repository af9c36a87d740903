using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using EvdeFen.Sql;
using App.DataProvider.EvdeFen;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AppDataProviderEvdeFen.Tests {
    [TestClass]
    public class QueryCacheTests {
        /// <summary>A source that counts the queries it answers.</summary>
        private sealed class CountingSource : SqliteConnection {
            public int Queries;
            public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
                Queries++;
                return base.ExecuteQuery(query, parameters, maxRows);
            }
        }

        private static string NewFile() {
            string path = Path.Combine(Path.GetTempPath(), "evdefen-" + Guid.NewGuid().ToString("N") + ".db");
            File.WriteAllBytes(path, new byte[0]);
            return path;
        }

        [TestMethod]
        public void SqliteFileCacheHoldsSyncedRows() {
            TestConnection host = new TestConnection("cacheconnection", "Database=" + NewFile());
            SqliteConnection store = new SqliteConnection();
            store.SetConnection(host);
            store.Connect();
            IResultSet rows = Rows.Of(new[] { "Id", "Name" }, new[] { DbType.Int32, DbType.String }, new object[] { 1, "Ann" }, new object[] { 2, "Bob" });
            SyncResult result = store.SynchronizeTable(rows, new SqlTable("people"), new QueryOptions(0, 0));
            Assert.AreEqual(2, result.RowsAffected);
            ColumnInfo[] columns = store.GetColumns(null, null, "people");
            CollectionAssert.AreEqual(new[] { "Id", "Name" }, Array.ConvertAll(columns, c => c.GetColumnName()));
            Assert.IsTrue(columns[0].GetIsKey());
            List<object[]> read = Rows.Read(store, "SELECT Name FROM people WHERE Id = 2");
            Assert.AreEqual("Bob", read[0][0]);
            Assert.AreEqual(1, store.GetTables(null, null, "people").Length);
        }

        [TestMethod]
        public void MissingDatabaseFileIsRefused() {
            SqliteConnection store = new SqliteConnection();
            store.SetConnection(new TestConnection("cacheconnection", "Database=/nonexistent/cache.db"));
            Exception e = Assert.ThrowsException<ExcelException>(() => store.Connect());
            StringAssert.Contains(e.Message, "could not be found");
        }

        [TestMethod]
        public void QueryCacheAnswersFromItsCopyUntilItExpires() {
            string path = NewFile();
            CountingSource source = new CountingSource();
            source.SetConnection(new TestConnection("cacheconnection", "Database=" + path));
            source.Connect();
            source.SynchronizeTable(Rows.Of(new[] { "Id", "Name" }, new[] { DbType.Int32, DbType.String }, new object[] { 1, "Ann" }, new object[] { 2, "Bob" }),
                new SqlTable("people"), new QueryOptions(0, 0));
            // The sync above ran queries too; the count restarts so only the cache's queries are
            // counted.
            source.Queries = 0;

            // NOW is registered as a function the source evaluates; see the last query.
            ConnectionContext context = new ConnectionContext(new TestConnection(), source, new ResultSetFactory(source, 1, new[] { "NOW" }));
            // A fresh name so GetOrCreate gives a cache no other test has filled.
            TableCache cache = TableCache.GetOrCreate("expiry-" + Guid.NewGuid());
            QueryRequest request = new QueryRequest(SqlParser.Parse("SELECT Name FROM people WHERE Id = 2"), context, null, CommandBehavior.Default);

            IResultSet first = cache.Query(request);
            Assert.IsTrue(first.Next());
            Assert.AreEqual("Bob", first.GetValue(0));
            Assert.AreEqual(1, source.Queries, "the table was copied once");
            // Entry names ignore case: the copy is found as "PEOPLE" and as "people".
            Assert.IsTrue(cache.ContainsEntry("PEOPLE"));

            IResultSet second = cache.Query(request);
            Assert.IsTrue(second.Next());
            Assert.AreEqual(1, source.Queries, "a fresh copy answers without the source");

            Thread.Sleep(1100);
            Assert.IsTrue(cache.GetEntry("people").IsStale(1));
            cache.Query(request);
            Assert.AreEqual(2, source.Queries, "a stale copy is made again");

            cache.Invalidate("people");
            Assert.IsFalse(cache.ContainsEntry("people"));

            // A query that selects a function the source runs itself is never answered from a copy.
            QueryRequest now = new QueryRequest(SqlParser.Parse("SELECT NOW FROM people"), context, null, CommandBehavior.Default);
            // Null means the cache declines the query and the caller must go to the source.
            Assert.IsNull(cache.Query(now));
        }
    }
}
