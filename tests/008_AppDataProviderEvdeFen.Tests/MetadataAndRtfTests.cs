using System;
using System.IO;
using System.Threading;
using EvdeFen.Sql;
using App.DataProvider.EvdeFen;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AppDataProviderEvdeFen.Tests {
    [TestClass]
    public class MetadataAndRtfTests {
        private static SqliteConnection Store(out string path) {
            path = Path.Combine(Path.GetTempPath(), "evdefen-" + Guid.NewGuid().ToString("N") + ".db");
            File.WriteAllBytes(path, new byte[0]);
            SqliteConnection store = new SqliteConnection();
            store.SetConnection(new TestConnection("cacheconnection", "Database=" + path));
            store.Connect();
            Rows.Read(store, "CREATE TABLE people (Id INTEGER PRIMARY KEY, Name VARCHAR(50))");
            return store;
        }

        [TestMethod]
        public void MetadataCacheAnswersUntilExpiredThenReloads() {
            string path;
            SqliteConnection store = Store(out path);
            DatabaseSchema database = new DatabaseSchema("EvdeFen", "SQLite");
            database.LoadTables(Array.ConvertAll(store.GetTables(null, null, null), t => t.GetTableName()));
            CollectionAssert.AreEqual(new[] { "people" }, database.GetTableNames(60));

            TableSchema table = database.FindTable("PEOPLE");
            table.LoadSchemas(store.GetSchemas(null));
            SchemaSnapshot snapshot = table.FindColumn("SQLite");
            snapshot.LoadTables(null, store.GetTables(null, null, null));
            snapshot.Normalize(null);
            Assert.AreEqual("people", snapshot.FindTables("People", 60)[0].GetTableName());
            Assert.AreEqual(0, snapshot.FindTables("orders", 60).Count, "a full list answers a missing name as absent");

            // The store changes; the cache keeps answering from its copy until it is older than maxAge.
            Rows.Read(store, "CREATE TABLE orders (Id INTEGER)");
            CollectionAssert.AreEqual(new[] { "people" }, database.GetTableNames(60));
            Thread.Sleep(1100);
            Assert.IsNull(snapshot.FindTables("people", 1));
            database.IsExpired(1);
            Assert.IsNull(database.GetTableNames(1), "an expired list is dropped");
            database.LoadTables(Array.ConvertAll(store.GetTables(null, null, null), t => t.GetTableName()));
            CollectionAssert.AreEquivalent(new[] { "people", "orders" }, database.GetTableNames(60));
        }

        [TestMethod]
        public void RtfWriterWritesFontsColorsAndFormattedRuns() {
            RtfWriter writer = new RtfWriter(1252);
            int font = writer.AddFont("Arial", 0);
            int red = writer.AddColor(255, 0, 0);
            writer.AppendRun("Total {net}\r\nCafé", font, red, -1, 11, true, false, false, false, false, "single", null);
            string rtf = writer.Build();
            StringAssert.StartsWith(rtf, "{\\rtf1\\ansi\\ansicpg1252");
            StringAssert.Contains(rtf, "{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}");
            StringAssert.Contains(rtf, "{\\colortbl\\red255\\green0\\blue0;}");
            StringAssert.Contains(rtf, "\\f0\\cf0\\fs22\\b\\ul Total \\'7bnet\\'7d\\ul0\\b0\\par\\pard");
            StringAssert.Contains(rtf, "Caf\\'e9");
            Assert.IsTrue(rtf.EndsWith("}"));
        }

        [TestMethod]
        public void RtfUnicodeCharFollowedByDigitKeepsTheDigit() {
            StringAssert.Contains(new RtfWriter(0).EncodeText("\u4e2d1", 0), "\\u20013 1");
            StringAssert.StartsWith(new RtfWriter(0).EncodeText("5 apples", 0), "\\uc0 5 apples");
        }
    }
}
