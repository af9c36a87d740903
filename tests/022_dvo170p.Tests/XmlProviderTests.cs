using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Data.CData.XML;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace XmlProvider.Tests
{
	[TestClass]
	public class XmlProviderTests
	{
		private const string Books =
			"<?xml version=\"1.0\"?><library>" +
			"<book id=\"1\"><title>Alpha</title><price>12.5</price><author><name>Ann</name></author></book>" +
			"<book id=\"2\"><title>Beta</title><price>7</price><author><name>Bob</name></author></book>" +
			"<book id=\"3\"><title>Gamma</title><price>30</price><author><name>Cy</name></author></book>" +
			"<book id=\"4\"><title>Delta</title><price>15</price><author><name>Di</name></author></book>" +
			"</library>";

		private string folder;
		private string file;

		[TestInitialize]
		public void Setup()
		{
			folder = Path.Combine(Path.GetTempPath(), "xmltest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			file = Path.Combine(folder, "books.xml");
			File.WriteAllText(file, Books);
		}

		[TestCleanup]
		public void Cleanup()
		{
			Directory.Delete(folder, true);
		}

		private static Exception Fails(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				Assert.IsInstanceOfType(ex, typeof(System.Data.Common.DbException), ex.ToString());
				return ex;
			}
			Assert.Fail("No error was raised.");
			return null;
		}

		private static List<string> Column(IDataReader reader, string name)
		{
			List<string> values = new List<string>();
			while (reader.Read())
				values.Add(Convert.ToString(reader[name], System.Globalization.CultureInfo.InvariantCulture));
			return values;
		}

		[TestMethod]
		public void SelectsRowsByXPathWithWhereOrderAndLimit()
		{
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book"))
			{
				connection.Open();
				Assert.AreEqual(ConnectionState.Open, connection.State);
				XMLCommand command = new XMLCommand("SELECT title, price, author_name FROM XMLData WHERE price > 10 ORDER BY price DESC LIMIT 2", connection);
				using (XMLDataReader reader = command.ExecuteReader())
				{
					Assert.AreEqual(3, reader.FieldCount);
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Gamma", reader.GetString(0));
					Assert.AreEqual(30.0, reader.GetDouble(1));
					Assert.AreEqual("Cy", reader["author_name"]);
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Delta", reader.GetString(0));
					Assert.IsFalse(reader.Read());
				}
				command = new XMLCommand("SELECT title FROM XMLData WHERE title = @t OR id = 2 ORDER BY title", connection);
				command.Parameters.Add(new XMLParameter("@t", "Alpha"));
				using (XMLDataReader reader = command.ExecuteReader())
					CollectionAssert.AreEqual(new[] { "Alpha", "Beta" }, Column(reader, "title"));
			}
		}

		[TestMethod]
		public void ListsTablesAndColumns()
		{
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book"))
			{
				DataTable tables = connection.GetSchema("Tables");
				Assert.AreEqual(1, tables.Rows.Count);
				Assert.AreEqual("XMLData", tables.Rows[0]["TABLE_NAME"]);
				DataTable columns = connection.GetSchema("Columns", new string[] { null, null, "XMLData" });
				Dictionary<string, string> types = new Dictionary<string, string>();
				foreach (DataRow row in columns.Rows)
					types[(string)row["COLUMN_NAME"]] = (string)row["DATA_TYPE"];
				CollectionAssert.AreEquivalent(new[] { "id", "title", "price", "author_name" }, new List<string>(types.Keys));
				Assert.AreEqual("int", types["id"]);
				Assert.AreEqual("double", types["price"]);
				Assert.AreEqual("string", types["title"]);
			}
			File.WriteAllText(file, "<?xml version=\"1.0\"?><library></library>");
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book"))
			{
				connection.Open();
				Assert.AreEqual(0, connection.GetSchema("Columns", new string[] { null, null, "XMLData" }).Rows.Count, "a document without rows has no columns");
				using (XMLDataReader reader = new XMLCommand("SELECT * FROM XMLData", connection).ExecuteReader())
					Assert.IsFalse(reader.Read());
			}
		}

		[TestMethod]
		public void WritesSchemaFile()
		{
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book;Location=" + folder))
			{
				XMLCommand create = new XMLCommand("CreateSchema", connection);
				create.CommandType = CommandType.StoredProcedure;
				create.Parameters.Add(new XMLParameter("TableName", "Shelf"));
				using (XMLDataReader reader = create.ExecuteReader())
				{
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Success", reader["result"]);
				}
				XMLCommand exec = new XMLCommand("EXEC CreateSchema TableName='Rack'", connection);
				using (XMLDataReader reader = exec.ExecuteReader())
				{
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Success", reader["result"]);
				}
			}
			string schema = Path.Combine(folder, "Shelf.rsd");
			Assert.IsTrue(File.Exists(schema));
			StringAssert.Contains(File.ReadAllText(schema), "other:xPath=\"author/name\"");
			Assert.AreEqual(File.ReadAllText(schema).Replace("\"Shelf\"", "\"Rack\""), File.ReadAllText(Path.Combine(folder, "Rack.rsd")));
		}

		[TestMethod]
		public void RefusesUnknownTable()
		{
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book"))
			{
				XMLCommand command = new XMLCommand("SELECT * FROM Nope", connection);
				StringAssert.Contains(Fails(() => command.ExecuteReader()).Message, "The table Nope does not exist.");
			}
		}

		[TestMethod]
		public void QueriesThroughSchemaFile()
		{
			File.WriteAllText(Path.Combine(folder, "Shelf.rsd"),
				"<rsb:script xmlns:rsb='http://www.melmetro.com/ns/rsbscript/2' xmlns:xs='http://www.w3.org/2001/XMLSchema'>" +
				"<rsb:info title='Shelf' desc='Books.' xmlns:other='http://www.melmetro.com/ns/rsbscript/2/other'>" +
				"<attr name='title' xs:type='string' other:xPath='title'/><attr name='price' xs:type='double' other:xPath='price'/>" +
				"<attr name='author_name' xs:type='string' other:xPath='author/name'/></rsb:info>" +
				"<rsb:set attr='uri' value='" + file + "'/><rsb:set attr='RepeatElement' value='/library/book'/>" +
				"<rsb:script method='GET'><rsb:call op='xmlGet'><rsb:push/></rsb:call></rsb:script>" +
				"<rsb:script method='POST'><rsb:throw code='500' desc='Inserts are not currently supported.'/></rsb:script></rsb:script>");
			using (XMLConnection connection = new XMLConnection("Location=" + folder))
			{
				DataTable tables = connection.GetSchema("Tables");
				Assert.AreEqual("Shelf", tables.Rows[0]["TABLE_NAME"]);
				XMLCommand command = new XMLCommand("SELECT title, author_name FROM Shelf WHERE price < 13 ORDER BY title", connection);
				using (XMLDataReader reader = command.ExecuteReader())
				{
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Alpha", reader["title"]);
					Assert.AreEqual("Ann", reader["author_name"]);
					Assert.IsTrue(reader.Read());
					Assert.AreEqual("Beta", reader["title"]);
					Assert.IsFalse(reader.Read());
				}
				XMLCommand insert = new XMLCommand("INSERT INTO Shelf (title) VALUES ('Eta')", connection);
				Exception error = Fails(() => insert.ExecuteNonQuery());
				StringAssert.Contains(error.Message, "Inserts are not currently supported.");
			}
		}

		[TestMethod]
		public void RunsProcedureScriptWithParameters()
		{
			File.WriteAllText(Path.Combine(folder, "Titles.rsb"),
				"<rsb:script xmlns:rsb='http://www.melmetro.com/ns/rsbscript/2'><rsb:info title='Titles' desc='Books by title.'>" +
				"<attr name='title'/><input name='pick'/></rsb:info><rsb:set attr='uri' value='" + file + "'/>" +
				"<rsb:set attr='repeatelement' value='/library/book[title=\"[pick]\"]'/><rsb:call op='xmlGet'><rsb:push/></rsb:call></rsb:script>");
			using (XMLConnection connection = new XMLConnection("Location=" + folder))
			{
				XMLCommand command = new XMLCommand("Titles", connection);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add(new XMLParameter("pick", "Beta"));
				using (XMLDataReader reader = command.ExecuteReader())
					CollectionAssert.AreEqual(new[] { "Beta" }, Column(reader, "title"));
			}
		}

		[TestMethod]
		public void ReportsTheErrorMessageFoundAtErrorMsgXPath()
		{
			File.WriteAllText(Path.Combine(folder, "Quota.rsb"),
				"<rsb:script xmlns:rsb='http://www.melmetro.com/ns/rsbscript/2'><rsb:info title='Quota' desc='Quota.'><attr name='error'/></rsb:info>" +
				"<rsb:set attr='text' value='&lt;r&gt;&lt;error&gt;quota used up&lt;/error&gt;&lt;/r&gt;'/><rsb:set attr='errormsgxpath' value='/r/error'/>" +
				"<rsb:call op='xmlGet'><rsb:push/></rsb:call></rsb:script>");
			using (XMLConnection connection = new XMLConnection("Location=" + folder))
			{
				XMLCommand command = new XMLCommand("Quota", connection);
				command.CommandType = CommandType.StoredProcedure;
				StringAssert.Contains(Fails(() => command.ExecuteReader().Read()).Message, "quota used up");
			}
		}

		[TestMethod]
		public void TestsTheConnection()
		{
			new XMLConnection("URI=" + file + ";XPath=/library/book").TestConnection();
			XMLConnection missing = new XMLConnection("URI=" + Path.Combine(folder, "none.xml") + ";XPath=/library/book");
			Exception error = Fails(() => missing.TestConnection());
			StringAssert.Contains(error.Message, "none.xml");
		}

		[TestMethod]
		public void FillsDataTableThroughAdapter()
		{
			XMLDataAdapter adapter = new XMLDataAdapter("SELECT * FROM XMLData ORDER BY id", "URI=" + file + ";XPath=/library/book");
			DataTable table = new DataTable();
			adapter.Fill(table);
			Assert.AreEqual(4, table.Rows.Count);
			Assert.AreEqual(typeof(int), table.Columns["id"].DataType);
			Assert.AreEqual("Delta", table.Rows[3]["title"]);
		}

		[TestMethod]
		public void ReadsOverHttp()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Thread server = new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = listener.GetContext();
						byte[] body = Encoding.UTF8.GetBytes(Books);
						context.Response.ContentType = "application/xml";
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				}
				catch (Exception) { }
			});
			server.IsBackground = true;
			server.Start();
			try
			{
				using (XMLConnection connection = new XMLConnection("URI=http://127.0.0.1:" + port + "/books.xml;XPath=/library/book"))
				{
					XMLCommand command = new XMLCommand("SELECT title FROM XMLData WHERE price >= 15 ORDER BY title", connection);
					using (XMLDataReader reader = command.ExecuteReader())
						CollectionAssert.AreEqual(new[] { "Delta", "Gamma" }, Column(reader, "title"));
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[TestMethod]
		public void RejectsBadXPath()
		{
			using (XMLConnection connection = new XMLConnection("URI=" + file + ";XPath=/library/book["))
			{
				XMLCommand command = new XMLCommand("SELECT * FROM XMLData", connection);
				Exception error = Fails(() => command.ExecuteReader());
				StringAssert.Contains(error.Message, "Invalid XPath");
			}
		}
	}
}
