using System;
using System.Data;
using System.Data.CData.Excel;
using System.Data.Common;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Collections.Generic;
using System.Linq;

namespace Rxo180C.Tests {
  [TestClass]
  public class ExcelProviderTests {
    private string path;

    /// <summary>A workbook with a sheet "Sheet1": header Name, Qty, Price and four rows.</summary>
    [TestInitialize]
    public void MakeWorkbook() {
      path = Path.Combine(Path.GetTempPath(), "excel_" + Guid.NewGuid().ToString("N") + ".xlsx");
      Workbooks.Write(path,
        new KeyValuePair<string, object[][]>("Sheet1", new object[][] {
          new object[] { "Name", "Qty", "Price" },
          new object[] { "apple", 5, 1.5 },
          new object[] { "pear", 2, 2.25 },
          new object[] { "plum", 9, 0.5 },
          new object[] { "fig", 1, 3.0 },
        }),
        new KeyValuePair<string, object[][]>("Other", new object[][] { new object[] { "X" } }));
    }

    [TestCleanup]
    public void Remove() {
      if (File.Exists(path)) File.Delete(path);
    }

    /// <summary>
    /// The provider's licence check stays in force and no key is made here, so every test begins
    /// behind it: on a connection whose check is marked as already run. LicenceCheckStaysInForce
    /// shows the check itself.
    /// </summary>
    private static ExcelConnection BehindLicenceCheck(ExcelConnection connection) {
      typeof(ExcelConnection).GetField("rtk_pass", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
        .SetValue(connection, true);
      return connection;
    }

    [TestMethod]
    public void LicenceCheckStaysInForce() {
      using (ExcelConnection connection = new ExcelConnection("Excel File=" + path)) {
        connection.Open();
        Assert.ThrowsException<System.ComponentModel.LicenseException>(() => Count(connection, "SELECT * FROM [Sheet1]"), "a command without a licence is refused");
      }
    }

    private ExcelConnection Open() {
      ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path));
      connection.Open();
      return connection;
    }

    private static int Count(ExcelConnection connection, string sql) {
      using (ExcelCommand command = new ExcelCommand(sql, connection))
      using (ExcelDataReader reader = command.ExecuteReader()) {
        int rows = 0;
        while (reader.Read()) rows++;
        return rows;
      }
    }

    [TestMethod]
    public void SelectThroughBaseApis() {
      using (DbConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path))) {
        connection.Open();
        Assert.AreEqual(ConnectionState.Open, connection.State);
        using (DbCommand command = connection.CreateCommand()) {
          command.CommandText = "SELECT * FROM [Sheet1]";
          using (DbDataReader reader = command.ExecuteReader()) {
            int rows = 0;
            while (reader.Read()) rows++;
            Assert.AreEqual(4, rows);
          }
        }
        connection.Close();
        Assert.AreEqual(ConnectionState.Closed, connection.State);
      }
    }
  
    [TestMethod]
    public void SelectWithWhereOrderByAndLimit() {
      using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path + ";Type Detection Scheme=RowScan"))) {
        ExcelCommand command = new ExcelCommand("SELECT Name, Price FROM [Sheet1] WHERE Qty > @min ORDER BY Price DESC LIMIT 2", connection);
        command.Parameters.Add(new ExcelParameter("min", 1));
        List<string> names = new List<string>();
        using (ExcelDataReader reader = command.ExecuteReader()) {
          Assert.AreEqual(2, reader.FieldCount);
          Assert.AreEqual(typeof(double), reader.GetFieldType(1));
          while (reader.Read()) names.Add(reader.GetString(0) + "=" + reader.GetDouble(1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        CollectionAssert.AreEqual(new[] { "pear=2.25", "apple=1.5" }, names);
        Assert.AreEqual(3, Convert.ToInt32(new ExcelCommand("SELECT COUNT(*) FROM [Sheet1] WHERE Name LIKE 'p%' OR RowId = 5", connection).ExecuteScalar()));
      }
    }

    [TestMethod]
    public void InsertUpdateAndDeleteRows() {
      using (ExcelConnection connection = Open()) {
        ExcelCommand insert = new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty, Price) VALUES (@name, 7, 4.5)", connection);
        insert.Parameters.Add(new ExcelParameter("name", "kiwi"));
        Assert.AreEqual(1, insert.ExecuteNonQuery(), "insert");
        Assert.AreEqual(2, new ExcelCommand("UPDATE [Sheet1] SET Qty = 0 WHERE Name LIKE 'p%'", connection).ExecuteNonQuery());
        Assert.AreEqual(1, new ExcelCommand("DELETE FROM [Sheet1] WHERE Name = 'apple'", connection).ExecuteNonQuery());
        // Changes are buffered (BufferChanges is on by default) and written when the connection closes.
        connection.Close();
      }
      using (ExcelConnection connection = Open()) {
        Assert.AreEqual(4, Count(connection, "SELECT * FROM [Sheet1]"));
        Assert.AreEqual(1, Count(connection, "SELECT * FROM [Sheet1] WHERE Name = 'kiwi' AND Qty = '7'"), "kiwi");
        Assert.AreEqual(2, Count(connection, "SELECT * FROM [Sheet1] WHERE Qty = '0'"));
        Assert.AreEqual(0, Count(connection, "SELECT * FROM [Sheet1] WHERE Name = 'apple'"));
      }
    }
  
    /// <summary>The rows of a query, each as its values joined by commas.</summary>
    private static List<string> Rows(ExcelConnection connection, string sql) {
      List<string> rows = new List<string>();
      using (ExcelDataReader reader = new ExcelCommand(sql, connection).ExecuteReader())
        while (reader.Read()) {
          object[] values = new object[reader.FieldCount];
          reader.GetValues(values);
          rows.Add(string.Join(",", values.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
        }
      return rows;
    }

    /// <summary>A connection's reads and writes see its own earlier changes, buffered (the default) or not.</summary>
    [TestMethod]
    public void SeveralChangesOnOneConnection() {
      foreach (string buffer in new[] { "true", "false" }) {
        Remove();
        MakeWorkbook();
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path + ";Buffer Changes=" + buffer))) {
          connection.Open();
          new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty, Price) VALUES ('kiwi', 7, 4.5)", connection).ExecuteNonQuery();
          Assert.AreEqual(2, new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty, Price) VALUES ('lime', 3, 1), ('date', 4, 2)", connection).ExecuteNonQuery());
          Assert.AreEqual(7, Count(connection, "SELECT * FROM [Sheet1]"), buffer);
          Assert.AreEqual(1, new ExcelCommand("DELETE FROM [Sheet1] WHERE Name = 'pear'", connection).ExecuteNonQuery());
          Assert.AreEqual(1, new ExcelCommand("UPDATE [Sheet1] SET Qty = 0 WHERE Name = 'fig'", connection).ExecuteNonQuery());
          CollectionAssert.AreEqual(new[] { "apple,5", "plum,9", "fig,0", "kiwi,7", "lime,3", "date,4" }, Rows(connection, "SELECT Name, Qty FROM [Sheet1]"), buffer);
        }
        using (ExcelConnection connection = Open())
          CollectionAssert.AreEqual(new[] { "apple,5", "plum,9", "fig,0", "kiwi,7", "lime,3", "date,4" }, Rows(connection, "SELECT Name, Qty FROM [Sheet1]"), buffer);
      }
    }

    /// <summary>A column whose name holds '!' is read as a column; only Column!RTF is the dialect's own term.</summary>
    [TestMethod]
    public void SelectsAColumnWhoseNameHoldsAnExclamationMark() {
      Remove();
      Workbooks.Write(path, new KeyValuePair<string, object[][]>("Sheet1", new object[][] { new object[] { "Name", "Done!" }, new object[] { "apple", "yes" }, new object[] { "pear", "no" } }));
      using (ExcelConnection connection = Open())
        CollectionAssert.AreEqual(new[] { "apple,yes" }, Rows(connection, "SELECT Name, [Done!] FROM [Sheet1] WHERE [Done!] = 'yes'"));
    }

    /// <summary>GROUP BY, DISTINCT and IN (SELECT ...) are not evaluated: a provider error, not wrong rows.</summary>
    [TestMethod]
    public void UnsupportedClausesAreRefused() {
      using (ExcelConnection connection = Open())
        foreach (string sql in new[] { "SELECT Qty, COUNT(*) FROM [Sheet1] GROUP BY Qty", "SELECT DISTINCT Qty FROM [Sheet1]", "SELECT * FROM [Sheet1] WHERE Name IN (SELECT X FROM [Other])" })
          Assert.ThrowsException<com.cdata.util.ProviderException>(() => Count(connection, sql), sql);
    }

    /// <summary>Values written to number columns are stored as numbers, so the columns still read as numbers.</summary>
    [TestMethod]
    public void WritesNumbersAsNumbers() {
      string options = "Excel File=" + path + ";Type Detection Scheme=RowScan";
      using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(options))) {
        new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty, Price) VALUES ('kiwi', 7, 4.5)", connection).ExecuteNonQuery();
        new ExcelCommand("UPDATE [Sheet1] SET Price = 0.25 WHERE Name = 'pear'", connection).ExecuteNonQuery();
      }
      using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(options)))
      using (ExcelDataReader reader = new ExcelCommand("SELECT Qty, Price FROM [Sheet1] WHERE Name IN ('kiwi', 'pear') ORDER BY Qty", connection).ExecuteReader()) {
        Assert.AreEqual(typeof(double), reader.GetFieldType(0));
        Assert.AreEqual(typeof(double), reader.GetFieldType(1));
        Assert.IsTrue(reader.Read());
        Assert.AreEqual(0.25, reader.GetDouble(1));
        Assert.IsTrue(reader.Read());
        Assert.AreEqual(7.0, reader.GetDouble(0));
      }
    }

    /// <summary>A sheet whose dimension is short (as NPOI writes it) or missing is read to its last row.</summary>
    [TestMethod]
    public void ReadsPastAShortOrMissingDimension() {
      foreach (string dimension in new[] { "<dimension ref=\"A1\"/>", "" }) {
        using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Update)) {
          System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/worksheets/sheet1.xml");
          string xml;
          using (StreamReader reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
          entry.Delete();
          using (StreamWriter writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open()))
            writer.Write(System.Text.RegularExpressions.Regex.Replace(xml, "<dimension[^>]*/>", dimension));
        }
        using (ExcelConnection connection = Open())
          CollectionAssert.AreEqual(new[] { "apple,5,1.5", "pear,2,2.25", "plum,9,0.5", "fig,1,3" }, Rows(connection, "SELECT Name, Qty, Price FROM [Sheet1]"), dimension);
      }
    }

    /// <summary>A value starting with = is a formula, calculated on write; with Allow Formula=false it is kept as text.</summary>
    [TestMethod]
    public void WritesFormulas() {
      using (ExcelConnection connection = Open()) {
        new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty) VALUES ('kiwi', '=B2*2')", connection).ExecuteNonQuery();
        new ExcelCommand("UPDATE [Sheet1] SET Price = '=C2+1' WHERE Name = 'fig'", connection).ExecuteNonQuery();
      }
      using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path + ";Allow Formula=false"))) {
        new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty) VALUES ('lime', '=1+1')", connection).ExecuteNonQuery();
        CollectionAssert.AreEqual(new[] { "fig,1,2.5", "kiwi,10,", "lime,=1+1," }, Rows(connection, "SELECT Name, Qty, Price FROM [Sheet1] WHERE RowId > 4"));
      }
    }

    [TestMethod]
    public void ListSheetsAndColumns() {
      using (ExcelConnection connection = Open()) {
        DataTable tables = connection.GetSchema("Tables");
        CollectionAssert.AreEqual(new[] { "Sheet1", "Other" }, tables.AsEnumerable().Select(r => r.Field<string>("TABLE_NAME")).ToArray());
        DataTable columns = connection.GetSchema("Columns", new string[] { null, null, "Sheet1" });
        CollectionAssert.AreEqual(new[] { "RowId", "Name", "Qty", "Price" }, columns.AsEnumerable().Select(r => r.Field<string>("COLUMN_NAME")).ToArray());
        Assert.ThrowsException<ArgumentException>(() => connection.GetSchema("NoSuchCollection"));
      }
    }

    [TestMethod]
    public void TestConnectionChecksTheWorkbook() {
      using (ExcelConnection connection = Open()) {
        connection.TestConnection();
      }
      using (ExcelConnection missing = BehindLicenceCheck(new ExcelConnection("Excel File=" + path + ".missing.xlsx"))) {
        missing.Open();
        try {
          missing.TestConnection();
          Assert.Fail("a missing workbook fails the test");
        } catch (Exception ex) when (!(ex is AssertFailedException)) {
          StringAssert.Contains(ex.Message, "Test connection failed");
        }
      }
    }

    [TestMethod]
    public void CreateWorkbookWithSheet() {
      string created = Path.Combine(Path.GetTempPath(), "excel_new_" + Guid.NewGuid().ToString("N") + ".xlsx");
      try {
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + created))) {
          connection.Open();
          new ExcelCommand("CREATE TABLE Orders (Num int, Item varchar(50))", connection).ExecuteNonQuery();
          Assert.IsTrue(File.Exists(created));
          new ExcelCommand("INSERT INTO Orders (Num, Item) VALUES (1, 'pen')", connection).ExecuteNonQuery();
          connection.Close();
        }
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + created))) {
          connection.Open();
          Assert.AreEqual("Orders", connection.GetSchema("Tables").Rows[0]["TABLE_NAME"]);
          Assert.AreEqual("pen", new ExcelCommand("SELECT Item FROM Orders WHERE Num = 1", connection).ExecuteScalar());
          CollectionAssert.AreEqual(new[] { "2,1,pen" }, Rows(connection, "SELECT * FROM Orders"), "the first row goes right under the header");
        }
      } finally {
        if (File.Exists(created)) File.Delete(created);
      }
    }

    [TestMethod]
    public void BadSheetNameFails() {
      using (ExcelConnection connection = Open()) {
        Exception error = Assert.ThrowsException<com.cdata.util.ProviderException>(() => Count(connection, "SELECT * FROM [NoSuchSheet]"));
        StringAssert.Contains(error.Message.ToLowerInvariant(), "sheet is invalid: nosuchsheet");
      }
    }
  
    [TestMethod]
    public void FillAndUpdateThroughDataAdapter() {
      using (ExcelConnection connection = Open()) {
        ExcelDataAdapter adapter = new ExcelDataAdapter("SELECT * FROM [Sheet1]", connection);
        ExcelCommandBuilder builder = new ExcelCommandBuilder(adapter);
        DataTable table = new DataTable();
        adapter.Fill(table);
        Assert.AreEqual(4, table.Rows.Count);
        table.Select("Name = 'pear'")[0]["Qty"] = "10";
        table.Rows.Add(null, "lime", "3", "0.75");
        Assert.AreEqual(2, adapter.Update(table));
        connection.Close();
      }
      using (ExcelConnection connection = Open()) {
        Assert.AreEqual("10", new ExcelCommand("SELECT Qty FROM [Sheet1] WHERE Name = 'pear'", connection).ExecuteScalar());
        Assert.AreEqual(1, Count(connection, "SELECT * FROM [Sheet1] WHERE Name = 'lime'"));
      }
    }
  
    [TestMethod]
    public void QuerySysTables() {
      using (ExcelConnection connection = Open()) {
        List<string> tables = new List<string>();
        using (ExcelDataReader reader = new ExcelCommand("SELECT TableName FROM sys_tables", connection).ExecuteReader())
          while (reader.Read()) tables.Add(reader.GetString(0));
        CollectionAssert.AreEqual(new[] { "Sheet1", "Other" }, tables);
        List<string> columns = new List<string>();
        using (ExcelDataReader reader = new ExcelCommand("SELECT ColumnName FROM sys_tablecolumns WHERE TableName = 'Sheet1'", connection).ExecuteReader())
          while (reader.Read()) columns.Add(reader.GetString(0));
        CollectionAssert.AreEqual(new[] { "RowId", "Name", "Qty", "Price" }, columns);
        CollectionAssert.AreEqual(new[] { "Sheet1,RowId", "Sheet1,Name", "Sheet1,Qty", "Sheet1,Price", "Other,RowId", "Other,X" },
          Rows(connection, "SELECT TableName, ColumnName FROM sys_tablecolumns"), "no WHERE: the columns of every table");
      }
    }
  
    [TestMethod]
    public void SelectFromARange() {
      using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection("Excel File=" + path + ";Define Tables=\"Fruit=Sheet1!A1:B3\""))) {
        connection.Open();
        CollectionAssert.Contains(connection.GetSchema("Tables").AsEnumerable().Select(r => r.Field<string>("TABLE_NAME")).ToArray(), "Fruit");
        foreach (string table in new[] { "Fruit", "[Sheet1#A1:B3]" }) {
          List<string> rows = new List<string>();
          using (ExcelDataReader reader = new ExcelCommand("SELECT * FROM " + table + " ORDER BY Name", connection).ExecuteReader()) {
            Assert.AreEqual(3, reader.FieldCount, table);
            while (reader.Read()) rows.Add(reader.GetString(1) + "=" + reader.GetString(2));
          }
          CollectionAssert.AreEqual(new[] { "apple=5", "pear=2" }, rows, table);
        }
      }
    }

    private static List<string> ReadCache(string cache, string sql) {
      List<string> rows = new List<string>();
      using (DbConnection c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + cache)) {
        c.Open();
        using (DbCommand command = c.CreateCommand()) {
          command.CommandText = sql;
          using (DbDataReader reader = command.ExecuteReader())
            while (reader.Read()) rows.Add(Convert.ToString(reader.GetValue(0), System.Globalization.CultureInfo.InvariantCulture));
        }
      }
      return rows;
    }

    /// <summary>A new SQLite cache database; gives the connection string of the workbook with it as the cache store.</summary>
    private string NewCacheStore(string cache) {
      using (DbConnection c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + cache)) {
        c.Open();
        using (DbCommand command = c.CreateCommand()) {
          // The store tells the cache store its capabilities in SYS_SQLINFO.
          command.CommandText = "CREATE TABLE SYS_SQLINFO (NAME VARCHAR(100), VALUE VARCHAR(100)); INSERT INTO SYS_SQLINFO VALUES ('DDL_CAPABILITIES', 'CREATE,DROP,ALTER')";
          command.ExecuteNonQuery();
        }
      }
      return "Excel File=" + path + ";Cache Provider='Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite';Cache Connection='Data Source=" + cache + "'";
    }

    /// <summary>
    /// CACHE statements and AutoCache hand the rows to the cache store the caching options name (CacheProvider,
    /// CacheConnection): a SQLite database, read back with SQLite.
    /// </summary>
    [TestMethod]
    public void CachesQueryRowsIntoTheCacheDatabase() {
      string cache = Path.Combine(Path.GetTempPath(), "excel_cache_" + Guid.NewGuid().ToString("N") + ".db");
      try {
        string options = NewCacheStore(cache);
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(options))) {
          connection.Open();
          Assert.AreEqual(4, new ExcelCommand("CACHE [Fruit] SELECT Name, Price FROM [Sheet1] ORDER BY Name", connection).ExecuteNonQuery());
          Assert.AreEqual(2, new ExcelCommand("CACHE WITH TRUNCATE [Fruit] SELECT Name, Price FROM [Sheet1] WHERE Price > 2", connection).ExecuteNonQuery());
        }
        CollectionAssert.AreEqual(new[] { "fig", "pear" }, ReadCache(cache, "SELECT Name FROM Fruit ORDER BY Name"));

        // AutoCache with CacheQueryResult caches the rows the query read; without it, the whole table.
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(options + ";Auto Cache=true;Cache Query Result=true")))
          Assert.AreEqual(2, Count(connection, "SELECT * FROM [Sheet1] WHERE Qty > 4"));
        CollectionAssert.AreEqual(new[] { "apple", "plum" }, ReadCache(cache, "SELECT Name FROM Sheet1 ORDER BY Name"));
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(options + ";Auto Cache=true")))
          Assert.AreEqual(2, Count(connection, "SELECT * FROM [Sheet1] WHERE Qty > 4"));
        CollectionAssert.AreEqual(new[] { "4" }, ReadCache(cache, "SELECT COUNT(*) FROM Sheet1"));
      } finally {
        if (File.Exists(cache)) File.Delete(cache);
      }
    }

    /// <summary>sys_syncstatus gives the result of each sync into the cache store (CACHE, AutoCache), by its REPLICATE statement.</summary>
    [TestMethod]
    public void SysSyncStatusGivesTheCacheSyncs() {
      string cache = Path.Combine(Path.GetTempPath(), "excel_cache_" + Guid.NewGuid().ToString("N") + ".db");
      try {
        using (ExcelConnection connection = BehindLicenceCheck(new ExcelConnection(NewCacheStore(cache) + ";Auto Cache=true"))) {
          connection.Open();
          new ExcelCommand("CACHE [Fruit] SELECT Name FROM [Sheet1] WHERE Qty > 4", connection).ExecuteNonQuery();
          Count(connection, "SELECT * FROM [Sheet1]");
          CollectionAssert.AreEqual(new[] { "Fruit,REPLICATE [Fruit] SELECT [Name] FROM [Sheet1] WHERE [Qty] > 4,S,2", "Sheet1,REPLICATE [Sheet1] SELECT * FROM [Sheet1],S,4" },
            Rows(connection, "SELECT ReplicateId, Query, Status, AffectedRows FROM sys_syncstatus"));
        }
      } finally {
        if (File.Exists(cache)) File.Delete(cache);
      }
    }

    /// <summary>sys_querystats lists the statements run on the connection, with their rows affected.</summary>
    [TestMethod]
    public void SysQueryStatsListsTheStatements() {
      using (ExcelConnection connection = Open()) {
        new ExcelCommand("UPDATE [Sheet1] SET Qty = 0 WHERE Name LIKE 'p%'", connection).ExecuteNonQuery();
        CollectionAssert.AreEqual(new[] { "UPDATE [Sheet1] SET Qty = 0 WHERE Name LIKE 'p%',false,2", "SELECT Sql, IsRunning, AffectedRows FROM sys_querystats,true,0" },
          Rows(connection, "SELECT Sql, IsRunning, AffectedRows FROM sys_querystats"));
      }
    }

    /// <summary>sys_identity gives the RowId of each row the last INSERT appended.</summary>
    [TestMethod]
    public void SysIdentityGivesTheInsertedRowIds() {
      using (ExcelConnection connection = Open()) {
        new ExcelCommand("INSERT INTO [Sheet1] (Name, Qty) VALUES ('kiwi', 7), ('lime', 3)", connection).ExecuteNonQuery();
        CollectionAssert.AreEqual(new[] { "6,Sheet1,INSERTED", "7,Sheet1,INSERTED" }, Rows(connection, "SELECT Id, Batch, Operation FROM sys_identity"));
      }
    }

    [TestMethod]
    public void NamespaceWritesItsDeclaration() {
      Assert.AreEqual("xmlns:c=\"urn:c\"", new rxo180C.CuN("urn:c", "c").ToString());
      Assert.AreEqual("xmlns=\"urn:d\"", new rxo180C.CuN("urn:d", "").ToString());
    }
  }
}
