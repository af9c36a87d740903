// Stand-in for an Apache HBase REST server: a plain HttpListener on 127.0.0.1 keeping tables
// (column families), rows and cells in memory and answering the REST calls the 007_rho170n
// provider sends: GET / (TableList, protobuf), POST|PUT|DELETE {t}/schema (JSON), POST {t}/scanner
// (XML with a JSON filter) then GET|DELETE the scanner (CellSet, protobuf; 204 when done),
// GET|POST|PUT|DELETE {t}/{row}[/{column}] (CellSet protobuf / JSON Row-Cell bodies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Google.Protobuf;
using Newtonsoft.Json.Linq;

namespace HBaseRestStandIn
{
	/// <summary>A table: its column families and its rows (row key → column → value), in key order.</summary>
	public sealed class Table
	{
		public readonly HashSet<string> Families = new HashSet<string>();
		public readonly SortedDictionary<string, SortedDictionary<string, byte[]>> Rows = new SortedDictionary<string, SortedDictionary<string, byte[]>>(StringComparer.Ordinal);
	}

	/// <summary>The stand-in server. Start listens on the port; Put/CreateTable load rows directly.</summary>
	public sealed class HBaseRestServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.Ordinal);
		private readonly Dictionary<string, Queue<KeyValuePair<string, SortedDictionary<string, byte[]>>>> scanners = new Dictionary<string, Queue<KeyValuePair<string, SortedDictionary<string, byte[]>>>>();
		private int scannerIds;
		public readonly int Port;

		public HBaseRestServer(int port)
		{
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			listener.BeginGetContext(OnRequest, null);
		}

		public void Dispose()
		{
			try { listener.Close(); } catch (ObjectDisposedException) { }
		}

		public void CreateTable(string name, params string[] families)
		{
			lock (tables)
			{
				Table table;
				if (!tables.TryGetValue(name, out table))
					tables[name] = table = new Table();
				foreach (string family in families)
					table.Families.Add(family);
			}
		}

		/// <summary>Sets a cell (family:qualifier), creating the table and family when needed.</summary>
		public void Put(string tableName, string row, string column, string value)
		{
			lock (tables)
			{
				CreateTable(tableName, column.Split(':')[0]);
				Cells(tables[tableName], row)[column] = Encoding.UTF8.GetBytes(value);
			}
		}

		public Table GetTable(string name)
		{
			lock (tables)
			{
				Table table;
				return tables.TryGetValue(name, out table) ? table : null;
			}
		}

		/// <summary>Loads seed rows: lines "table&lt;TAB&gt;rowkey&lt;TAB&gt;family:qualifier&lt;TAB&gt;value" ('#' starts a comment).</summary>
		public void Load(string file)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split('\t');
				Put(parts[0], parts[1], parts[2], parts.Length > 3 ? parts[3] : "");
			}
		}

		private static SortedDictionary<string, byte[]> Cells(Table table, string row)
		{
			SortedDictionary<string, byte[]> cells;
			if (!table.Rows.TryGetValue(row, out cells))
				table.Rows[row] = cells = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
			return cells;
		}

		private void OnRequest(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				listener.BeginGetContext(OnRequest, null);
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				lock (tables)
					Handle(context);
			}
			catch (Exception e)
			{
				Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
			}
		}

		private static void Reply(HttpListenerContext context, int status, string type, byte[] body)
		{
			try
			{
				context.Response.StatusCode = status;
				if (type != null)
					context.Response.ContentType = type;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		private static void Fail(HttpListenerContext context, int status, string message) { Reply(context, status, "text/plain", Encoding.UTF8.GetBytes(message)); }

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string method = request.HttpMethod;
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).Where(p => p.Length > 0).ToArray();
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			if (path.Length == 0)
			{
				if (method != "GET")
				{
					Fail(context, 405, "Method not allowed");
					return;
				}
				// Replies are always protobuf whatever the Accept header asks for; HBase picks
				// XML, JSON or protobuf from that header.
				Reply(context, 200, "application/x-protobuf", TableList(tables.Keys.OrderBy(k => k, StringComparer.Ordinal)));
				return;
			}
			Table table;
			tables.TryGetValue(path[0], out table);
			if (path.Length > 1 && path[1] == "schema")
			{
				Schema(context, method, path[0], table, body);
				return;
			}
			if (table == null)
			{
				Fail(context, 404, "Not found: table " + path[0]);
				return;
			}
			if (path.Length > 1 && path[1] == "scanner")
			{
				Scanner(context, method, path, table, body);
				return;
			}
			if (path.Length < 2)
			{
				Fail(context, 400, "Bad request");
				return;
			}
			string row = path[1];
			string column = path.Length > 2 ? path[2] : null;
			if (method == "GET")
			{
				SortedDictionary<string, byte[]> cells;
				if (!table.Rows.TryGetValue(row, out cells) || (column != null && !Matches(cells.Keys, column).Any()))
				{
					Fail(context, 404, "Not found");
					return;
				}
				SortedDictionary<string, byte[]> picked = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
				foreach (string name in column == null ? cells.Keys.ToList() : Matches(cells.Keys, column).ToList())
					picked[name] = cells[name];
				Reply(context, 200, "application/x-protobuf", CellSet(new[] { new KeyValuePair<string, SortedDictionary<string, byte[]>>(row, picked) }));
			}
			else if (method == "POST" || method == "PUT")
			{
				JObject document = JObject.Parse(body);
				foreach (JObject item in (JArray)document["Row"])
				{
					string key = Text((string)item["key"]);
					foreach (JObject cell in (JArray)item["Cell"] ?? new JArray())
					{
						string name = Text((string)cell["column"]);
						if (!table.Families.Contains(name.Split(':')[0]))
						{
							Fail(context, 400, "Column family " + name.Split(':')[0] + " does not exist in table " + path[0]);
							return;
						}
						Cells(table, key)[name] = Convert.FromBase64String((string)cell["$"] ?? "");
					}
				}
				Reply(context, 200, null, new byte[0]);
			}
			else if (method == "DELETE")
			{
				SortedDictionary<string, byte[]> cells;
				if (!table.Rows.TryGetValue(row, out cells))
				{
					Fail(context, 404, "Not found");
					return;
				}
				if (column == null)
					table.Rows.Remove(row);
				else
				{
					foreach (string name in Matches(cells.Keys, column).ToList())
						cells.Remove(name);
					if (cells.Count == 0)
						table.Rows.Remove(row);
				}
				Reply(context, 200, null, new byte[0]);
			}
			else
				Fail(context, 405, "Method not allowed");
		}

		/// <summary>The columns a "family" or "family:qualifier" names.</summary>
		private static IEnumerable<string> Matches(IEnumerable<string> columns, string spec)
		{
			return columns.Where(c => spec.Contains(":") ? c == spec : c.Split(':')[0] == spec);
		}

		private static string Text(string base64) { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")); }

		private void Schema(HttpListenerContext context, string method, string name, Table table, string body)
		{
			if (method == "DELETE")
			{
				if (table == null)
				{
					Fail(context, 404, "Not found: table " + name);
					return;
				}
				tables.Remove(name);
				Reply(context, 200, null, new byte[0]);
			}
			else if (method == "POST" || method == "PUT")
			{
				JObject document = JObject.Parse(body);
				if (table == null)
					tables[name] = table = new Table();
				else if (method == "PUT")
					table.Families.Clear();
				foreach (JObject family in (JArray)document["ColumnSchema"] ?? new JArray())
					table.Families.Add(((string)family["name"]).TrimEnd(':'));
				Reply(context, 201, null, new byte[0]);
			}
			else if (method == "GET" && table != null)
			{
				JObject schema = new JObject(new JProperty("name", name), new JProperty("ColumnSchema", new JArray(table.Families.OrderBy(f => f).Select(f => new JObject(new JProperty("name", f))))));
				Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(schema.ToString()));
			}
			else
				Fail(context, 404, "Not found: table " + name);
		}

		private void Scanner(HttpListenerContext context, string method, string[] path, Table table, string body)
		{
			if (path.Length == 2 && (method == "POST" || method == "PUT"))
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(body);
				List<string> columns = new List<string>();
				foreach (XmlNode node in xml.SelectNodes("/Scanner/column"))
					columns.Add(Text(node.InnerText));
				XmlNode filterNode = xml.SelectSingleNode("/Scanner/filter");
				JObject filter = filterNode == null || filterNode.InnerText.Trim().Length == 0 ? null : JObject.Parse(filterNode.InnerText);
				int limit = int.MaxValue;
				Queue<KeyValuePair<string, SortedDictionary<string, byte[]>>> rows = new Queue<KeyValuePair<string, SortedDictionary<string, byte[]>>>();
				// The Scanner element's startRow, endRow and batch attributes are ignored here, so
				// every row of the table is scanned; HBase honours them.
				foreach (KeyValuePair<string, SortedDictionary<string, byte[]>> row in table.Rows)
				{
					if (rows.Count >= limit || (filter != null && !Passes(filter, row.Key, row.Value, ref limit)) || rows.Count >= limit)
						continue;
					SortedDictionary<string, byte[]> cells = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
					foreach (KeyValuePair<string, byte[]> cell in row.Value)
					{
						if (columns.Count == 0 || columns.Any(c => Matches(new[] { cell.Key }, c).Any()))
							cells[cell.Key] = cell.Value;
					}
					if (cells.Count > 0)
						rows.Enqueue(new KeyValuePair<string, SortedDictionary<string, byte[]>>(row.Key, cells));
				}
				string id = (++scannerIds).ToString();
				scanners[id] = rows;
				context.Response.Headers["Location"] = "http://127.0.0.1:" + Port + "/" + path[0] + "/scanner/" + id;
				Reply(context, 201, null, new byte[0]);
				return;
			}
			Queue<KeyValuePair<string, SortedDictionary<string, byte[]>>> scanner;
			if (path.Length < 3 || !scanners.TryGetValue(path[2], out scanner))
			{
				Fail(context, 404, "Not found: scanner");
				return;
			}
			if (method == "DELETE")
			{
				scanners.Remove(path[2]);
				Reply(context, 200, null, new byte[0]);
				return;
			}
			int count;
			if (!int.TryParse(context.Request.QueryString["n"], out count) || count <= 0)
				count = 1;
			List<KeyValuePair<string, SortedDictionary<string, byte[]>>> batch = new List<KeyValuePair<string, SortedDictionary<string, byte[]>>>();
			while (batch.Count < count && scanner.Count > 0)
				batch.Add(scanner.Dequeue());
			if (batch.Count == 0)
				Reply(context, 204, null, new byte[0]);
			else
				Reply(context, 200, "application/x-protobuf", CellSet(batch));
		}

		/// <summary>Whether a row passes a filter; a PageFilter lowers the row limit instead.</summary>
		private static bool Passes(JObject filter, string key, SortedDictionary<string, byte[]> cells, ref int limit)
		{
			string type = (string)filter["type"];
			switch (type)
			{
				case "FilterList":
					bool all = (string)filter["op"] != "MUST_PASS_ONE";
					bool any = false, every = true;
					foreach (JObject inner in (JArray)filter["filters"])
					{
						bool passed = Passes(inner, key, cells, ref limit);
						any |= passed;
						every &= passed;
					}
					return all ? every : any;
				case "PageFilter":
					limit = Math.Min(limit, (int)filter["value"]);
					return true;
				case "PrefixFilter":
					return key.StartsWith(Text((string)filter["value"]), StringComparison.Ordinal);
				case "RowFilter":
					return Compare((string)filter["op"], (JObject)filter["comparator"], Encoding.UTF8.GetBytes(key));
				case "SingleColumnValueFilter":
					string column = Text((string)filter["family"]) + ":" + Text((string)filter["qualifier"]);
					byte[] value;
					if (!cells.TryGetValue(column, out value))
						return !(bool)filter["ifMissing"];
					return Compare((string)filter["op"], (JObject)filter["comparator"], value);
				default:
					// Only these five filter types are known here, and any other ends as a 500;
					// HBase also accepts others such as ValueFilter or ColumnPrefixFilter.
					throw new NotSupportedException("Filter " + type + " is not supported.");
			}
		}

		private static bool Compare(string op, JObject comparator, byte[] value)
		{
			string type = (string)comparator["type"];
			int compared;
			if (type == "SubstringComparator")
				compared = Encoding.UTF8.GetString(value).IndexOf((string)comparator["value"], StringComparison.OrdinalIgnoreCase) >= 0 ? 0 : 1;
			else if (type == "RegexStringComparator")
				compared = Regex.IsMatch(Encoding.UTF8.GetString(value), (string)comparator["value"]) ? 0 : 1;
			else
				compared = CompareBytes(value, Convert.FromBase64String((string)comparator["value"]));
			switch (op)
			{
				case "EQUAL": return compared == 0;
				case "NOT_EQUAL": return compared != 0;
				case "LESS": return compared < 0;
				case "LESS_OR_EQUAL": return compared <= 0;
				case "GREATER": return compared > 0;
				case "GREATER_OR_EQUAL": return compared >= 0;
				default: return true;
			}
		}

		private static int CompareBytes(byte[] a, byte[] b)
		{
			for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
			{
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			}
			return a.Length.CompareTo(b.Length);
		}

		private static byte[] TableList(IEnumerable<string> names)
		{
			return Message(output =>
			{
				foreach (string name in names)
				{
					output.WriteTag(1, WireFormat.WireType.LengthDelimited);
					output.WriteString(name);
				}
			});
		}

		private static byte[] CellSet(IEnumerable<KeyValuePair<string, SortedDictionary<string, byte[]>>> rows)
		{
			return Message(output =>
			{
				foreach (KeyValuePair<string, SortedDictionary<string, byte[]>> row in rows)
				{
					byte[] rowMessage = Message(r =>
					{
						r.WriteTag(1, WireFormat.WireType.LengthDelimited);
						r.WriteBytes(ByteString.CopyFromUtf8(row.Key));
						foreach (KeyValuePair<string, byte[]> cell in row.Value)
						{
							byte[] cellMessage = Message(c =>
							{
								c.WriteTag(2, WireFormat.WireType.LengthDelimited);
								c.WriteBytes(ByteString.CopyFromUtf8(cell.Key));
								// Every cell reports timestamp 1 in this stub, where HBase gives
								// each cell the time it was written.
								c.WriteTag(3, WireFormat.WireType.Varint);
								c.WriteInt64(1);
								c.WriteTag(4, WireFormat.WireType.LengthDelimited);
								c.WriteBytes(ByteString.CopyFrom(cell.Value));
							});
							r.WriteTag(2, WireFormat.WireType.LengthDelimited);
							r.WriteBytes(ByteString.CopyFrom(cellMessage));
						}
					});
					output.WriteTag(1, WireFormat.WireType.LengthDelimited);
					output.WriteBytes(ByteString.CopyFrom(rowMessage));
				}
			});
		}

		private static byte[] Message(Action<CodedOutputStream> write)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				CodedOutputStream output = new CodedOutputStream(stream);
				write(output);
				output.Flush();
				return stream.ToArray();
			}
		}
	}
}
