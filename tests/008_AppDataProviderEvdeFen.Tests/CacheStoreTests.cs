using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using EvdeFen.Sql;
using App.DataProvider.EvdeFen;
using DbConnection = System.Data.Common.DbConnection;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AppDataProviderEvdeFen.Tests {
    [TestClass]
    public class CacheStoreTests {
        private const string SqliteDriver = "Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite";
        private const string PostgresDriver = "Npgsql.NpgsqlConnection, Npgsql";

        private static string NewSqliteFile() {
            string path = Path.Combine(Path.GetTempPath(), "evdefen-" + Guid.NewGuid().ToString("N") + ".db");
            using (DbConnection c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + path)) {
                c.Open();
                Exec(c, "CREATE TABLE SYS_SQLINFO (NAME VARCHAR(100), VALUE VARCHAR(100))");
                Exec(c, "INSERT INTO SYS_SQLINFO VALUES ('DDL_CAPABILITIES', 'CREATE,DROP,ALTER'), ('SUPPORT_TRANSACTION', 'YES')");
            }
            return "Data Source=" + path;
        }

        private static void Exec(DbConnection c, string sql) {
            using (DbCommand cmd = c.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
        }

        private static EvdeFenConnection Connect(string driver, string connectionString, TestConnection host) {
            EvdeFenConnection store = new EvdeFenConnection();
            store.SetConnection(host);
            store.Connect();
            return store;
        }

        private static IResultSet People(params object[][] rows) {
            return Rows.Of(new[] { "Id", "Name" }, new[] { DbType.Int32, DbType.String }, rows);
        }

        /// <summary>Caches rows into the store, changes the result (a new column, other rows) and syncs again.</summary>
        private static void CacheAndSync(string driver, string connectionString) {
            const string select = "SELECT * FROM people ORDER BY 1";
            TestConnection host = new TestConnection("providername", driver, "connectionstring", connectionString);
            EvdeFenConnection store = Connect(driver, connectionString, host);
            Assert.IsTrue(store.GetDbOption().SupportTransaction, "capabilities read from SYS_SQLINFO: " + string.Join("\n", host.Messages));
            SqlTable table = new SqlTable("people");

            SyncResult first = store.SynchronizeTable(People(new object[] { 1, "Ann" }, new object[] { 2, "Bob" }), table, new QueryOptions(0, 1));
            Assert.AreEqual(2, first.RowsAffected);
            Assert.IsTrue(first.Created);
            List<object[]> rows = Rows.Read(store, select);
            Assert.AreEqual(2, rows.Count);
            Assert.AreEqual("Bob", rows[1][1]);

            // The changed result: a City and a Score column more, and other rows; the table is altered and emptied first.
            IResultSet changed = Rows.Of(new[] { "Id", "Name", "City", "Score" }, new[] { DbType.Int32, DbType.String, DbType.String, DbType.Double },
                new object[] { 3, "Cy", "Oslo", 1.5 });
            SyncResult second = store.SynchronizeTable(changed, table, new QueryOptions(0, 1));
            Assert.IsFalse(second.Created);
            Assert.IsTrue(second.Truncated);
            rows = Rows.Read(store, select);
            Assert.AreEqual(1, rows.Count);
            Assert.AreEqual(3, Convert.ToInt32(rows[0][0]));
            Assert.AreEqual("Oslo", rows[0][2]);

            // Without truncation the rows are updated by key, and inserted where no key matched.
            SyncResult third = store.SynchronizeTable(Rows.Of(new[] { "Id", "Name" }, new[] { DbType.Int32, DbType.String },
                new object[] { 3, "Cyd" }, new object[] { 4, "Dee" }), table, new QueryOptions(0, 0));
            Assert.AreEqual(2, third.RowsAffected);
            rows = Rows.Read(store, select);
            Assert.AreEqual("3 Cyd Oslo|4 Dee ", string.Join("|", rows.ConvertAll(r => r[0] + " " + r[1] + " " + r[2])));
            store.Disconnect();
        }

        [TestMethod]
        public void CachesRowsInSqliteAndSyncsAChangedResult() {
            CacheAndSync(SqliteDriver, NewSqliteFile());
        }

        [TestMethod]
        public void CachesRowsInPostgresAndSyncsAChangedResult() {
            string cs = Environment.GetEnvironmentVariable("EVDEFEN_PG");
            if (string.IsNullOrEmpty(cs)) {
                Assert.Inconclusive("EVDEFEN_PG is not set: run tests/008_AppDataProviderEvdeFen.Tests/setup-db.sh");
            }
            using (DbConnection c = new Npgsql.NpgsqlConnection(cs)) {
                c.Open();
                Exec(c, "DROP TABLE IF EXISTS people; DROP TABLE IF EXISTS \"SYS_SQLINFO\"");
                Exec(c, "CREATE TABLE \"SYS_SQLINFO\" (\"NAME\" VARCHAR(100), \"VALUE\" VARCHAR(100))");
                Exec(c, "INSERT INTO \"SYS_SQLINFO\" VALUES ('DDL_CAPABILITIES', 'CREATE,DROP,ALTER'), ('SUPPORT_TRANSACTION', 'YES')");
            }
            CacheAndSync(PostgresDriver, cs);
        }

        /// <summary>A store that failed to open fails again on the next Connect instead of passing as connected.</summary>
        [TestMethod]
        public void FailedOpenIsNotTakenAsConnected() {
            string file = Path.Combine(Path.GetTempPath(), "no-dir-" + Guid.NewGuid().ToString("N"), "cache.db");
            EvdeFenConnection store = new EvdeFenConnection();
            store.SetConnection(new TestConnection("providername", SqliteDriver, "connectionstring", "Data Source=" + file));
            Assert.ThrowsException<Mono.Data.Sqlite.SqliteException>(() => store.Connect(), "first");
            Assert.ThrowsException<Mono.Data.Sqlite.SqliteException>(() => store.Connect(), "again");
            SchemaProvider generic = new SchemaProvider();
            generic.SetConnection(new TestConnection("providername", SqliteDriver, "connectionstring", "Data Source=" + file));
            Assert.ThrowsException<Mono.Data.Sqlite.SqliteException>(() => generic.Connect(), "generic store");
            Assert.ThrowsException<Mono.Data.Sqlite.SqliteException>(() => generic.Connect(), "generic store again");
        }

        [TestMethod]
        public void UnknownDriverNameIsRefused() {
            TestConnection host = new TestConnection("providername", "No.Such.Driver", "connectionstring", "Data Source=x");
            EvdeFenConnection store = new EvdeFenConnection();
            store.SetConnection(host);
            Exception e = Assert.ThrowsException<ExcelException>(() => store.Connect());
            StringAssert.Contains(e.Message, "No.Such.Driver");
        }

        [TestMethod]
        public void GenericStoreCreatesTempTableAndMergesOnAllKeys() {
            string cs = NewSqliteFile();
            using (DbConnection c = new Mono.Data.Sqlite.SqliteConnection(cs)) {
                c.Open();
                Exec(c, "CREATE TABLE stock (Shop INTEGER NOT NULL, Item INTEGER NOT NULL, Qty INTEGER, PRIMARY KEY (Shop, Item))");
            }
            TestConnection host = new TestConnection("providername", SqliteDriver, "connectionstring", cs);
            SchemaProvider store = new SchemaProvider();
            store.SetConnection(host);
            store.Connect();
            SqlTable temp = store.CreateTempTable(new SqlTable("stock"), new SqlTable("stock(new)"), true);
            Assert.AreEqual("stock_new_", temp.GetName());
            CollectionAssert.AreEqual(new[] { "Shop", "Item", "Qty" }, Array.ConvertAll(store.GetColumns(null, null, temp.GetName()), c => c.GetColumnName()));

            // SQLite has no MERGE, so the statement fails; its key conditions are joined with AND.
            Exception e = Assert.ThrowsException<ExcelException>(() => store.MergeTempTable(temp, new SqlTable("stock")));
            StringAssert.Contains(e.Message, "Failed to merge temp table");
            string merge = host.Messages.Find(m => m.StartsWith("MERGE INTO"));
            StringAssert.Contains(merge, "ON (\"D\".\"Shop\"=\"S\".\"Shop\" AND \"D\".\"Item\"=\"S\".\"Item\")");
        }

        [TestMethod]
        public void PostgresStoreCreatesTempTableInItsOwnSchema() {
            string cs = Environment.GetEnvironmentVariable("EVDEFEN_PG");
            if (string.IsNullOrEmpty(cs)) {
                Assert.Inconclusive("EVDEFEN_PG is not set: run tests/008_AppDataProviderEvdeFen.Tests/setup-db.sh");
            }
            using (DbConnection c = new Npgsql.NpgsqlConnection(cs)) {
                c.Open();
                Exec(c, "DROP TABLE IF EXISTS stock; DROP TABLE IF EXISTS stock_new_; CREATE TABLE stock (shop INTEGER NOT NULL PRIMARY KEY, qty INTEGER)");
            }
            SchemaProvider store = new SchemaProvider();
            store.SetConnection(new TestConnection("providername", PostgresDriver, "connectionstring", cs));
            store.Connect();
            string catalog = new Npgsql.NpgsqlConnectionStringBuilder(cs).Database;
            SqlTable temp = store.CreateTempTable(new SqlTable("stock"), new SqlTable(catalog, "public", "stock(new)"), true);
            Assert.AreEqual("public", temp.GetSchema());
            Assert.AreEqual(2, store.GetColumns(null, "public", "stock_new_").Length);
            store.Disconnect();
        }

        [TestMethod]
        public void DialectRegistryPicksTheDialectOfADriverName() {
            DataProvider2 postgres = DataProvider2.Create("npgsql");
            Assert.IsInstanceOfType(postgres, typeof(PostgresProvider));
            Assert.AreNotSame(postgres, DataProvider2.Create("Npgsql"), "each caller gets its own copy");
            Assert.AreEqual("\"a\"", postgres.QuoteName("a"));
            Assert.AreEqual("@{0}", postgres.GetRebuildOptions().GetParameterPrefix());
            Assert.IsInstanceOfType(DataProvider2.Create("System.Data.OracleClient"), typeof(OracleClientProvider));
            Assert.IsInstanceOfType(DataProvider2.CreateFromKind(ProviderKind.SQLite), typeof(SQLiteProvider));
            Assert.IsInstanceOfType(DataProvider2.Create("System.Data.CData.Sheets"), typeof(CDataProvider));
            Assert.IsInstanceOfType(DataProvider2.Create("Some.Other.Driver"), typeof(GenericCDataProvider));
            Assert.AreEqual("decimal(31, 31)", DataProvider2.Create("Some.Other.Driver").GetDecimalType(40, 50));
            Assert.AreEqual("RENAME TABLE `a` TO `b`", DataProvider2.Create("MySql.Data.MySqlClient").GetRenameTableSql("a", "b"));
        }
    }
}
