// Stand-in for the Salesforce SOAP Enterprise API: a plain HttpListener on 127.0.0.1 keeping the records it was
// given (a seed file or AddRecord) and those created through it. It answers login, logout, describeGlobal,
// describeSObject, query/queryMore (a small SOQL subset: field lists, WHERE with AND/OR/NOT, = != < <= > >= LIKE IN,
// ORDER BY, LIMIT, OFFSET), create, update, upsert, delete and getDeleted. No canned rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SalesforceStandIn
{
	/// <summary>The stand-in server: Start listens; LoginUrl is the URL to log in at.</summary>
	public sealed class SalesforceServer : IDisposable
	{
		private const string Enterprise = "urn:enterprise.soap.sforce.com";
		private readonly HttpListener listener = new HttpListener();
		private readonly int port;
		private readonly Dictionary<string, SObject> objects = new Dictionary<string, SObject>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string[]> deleted = new List<string[]>();
		private readonly Dictionary<string, List<Dictionary<string, string>>> pages = new Dictionary<string, List<Dictionary<string, string>>>();
		private readonly HashSet<string> sessions = new HashSet<string>();
		private readonly object sync = new object();
		private int nextId;

		/// <summary>The user and password (with the security token appended) login accepts.</summary>
		public string User = "user@example.com";
		public string Password = "secret";
		/// <summary>Records per page of a query: the least of this and the batch size asked for.</summary>
		public int PageSize = 2000;

		public SalesforceServer(int port)
		{
			this.port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public string LoginUrl { get { return "http://127.0.0.1:" + port + "/services/Soap/c/40.0"; } }

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			try { listener.Close(); } catch (ObjectDisposedException) { }
		}

		private sealed class SObject
		{
			public string Name;
			public readonly List<string> Fields = new List<string> { "Id", "CreatedDate", "LastModifiedDate", "SystemModstamp" };
			public readonly List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
		}

		/// <summary>Adds an object (with its fields) when it is not there yet.</summary>
		public void AddObject(string name, params string[] fields)
		{
			lock (sync)
			{
				SObject sobject;
				if (!objects.TryGetValue(name, out sobject))
					objects[name] = sobject = new SObject { Name = name };
				foreach (string field in fields)
					if (!sobject.Fields.Contains(field, StringComparer.OrdinalIgnoreCase))
						sobject.Fields.Add(field);
			}
		}

		/// <summary>Adds a record to an object; returns its new Id.</summary>
		public string AddRecord(string name, IDictionary<string, string> values)
		{
			lock (sync)
			{
				AddObject(name, values.Keys.ToArray());
				SObject sobject = objects[name];
				Dictionary<string, string> record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (KeyValuePair<string, string> pair in values)
					record[pair.Key] = pair.Value;
				string now = Now();
				record["Id"] = NewId(name);
				record["CreatedDate"] = now;
				record["LastModifiedDate"] = now;
				record["SystemModstamp"] = now;
				sobject.Records.Add(record);
				return record["Id"];
			}
		}

		/// <summary>The records an object holds now (copies).</summary>
		public List<Dictionary<string, string>> Records(string name)
		{
			lock (sync)
			{
				SObject sobject;
				if (!objects.TryGetValue(name, out sobject))
					return new List<Dictionary<string, string>>();
				return sobject.Records.Select(r => new Dictionary<string, string>(r, StringComparer.OrdinalIgnoreCase)).ToList();
			}
		}

		/// <summary>Loads seed lines "Object<TAB>Field=Value<TAB>Field=Value..." ("#" starts a comment).</summary>
		public void Load(string path)
		{
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split('\t');
				Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (int i = 1; i < parts.Length; i++)
				{
					int eq = parts[i].IndexOf('=');
					if (eq > 0)
						values[parts[i].Substring(0, eq)] = parts[i].Substring(eq + 1);
				}
				AddRecord(parts[0], values);
			}
		}

		private static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }

		private string NewId(string name)
		{
			// Ids are the first three letters of the object name, padded with 0 and upper-cased,
			// then a 15-digit counter, so "Account" gives "ACC000000000000001". Salesforce takes
			// the prefix from the object's key prefix instead.
			string prefix = (name + "000").Substring(0, 3).ToUpperInvariant();
			return prefix + (++nextId).ToString("D15", CultureInfo.InvariantCulture);
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			int status = 200;
			string reply;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				XmlDocument request = new XmlDocument();
				request.LoadXml(body);
				XmlElement operation = Child(Child(request.DocumentElement, "Body"), null);
				lock (sync)
					reply = Answer(operation, Child(request.DocumentElement, "Header"));
			}
			catch (Fault fault)
			{
				status = 500;
				reply = "<soapenv:Fault><faultcode>sf:" + fault.Code + "</faultcode><faultstring>" + Escape(fault.Code + ": " + fault.Message) + "</faultstring></soapenv:Fault>";
			}
			catch (Exception e)
			{
				status = 500;
				reply = "<soapenv:Fault><faultcode>soapenv:Client</faultcode><faultstring>" + Escape(e.Message) + "</faultstring></soapenv:Fault>";
			}
			byte[] data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns=\""
				+ Enterprise + "\" xmlns:sf=\"urn:sobject.enterprise.soap.sforce.com\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soapenv:Body>" + reply + "</soapenv:Body></soapenv:Envelope>");
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentLength64 = data.Length;
				context.Response.OutputStream.Write(data, 0, data.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		private sealed class Fault : Exception
		{
			public readonly string Code;
			public Fault(string code, string message) : base(message) { Code = code; }
		}

		private static XmlElement Child(XmlNode parent, string localName)
		{
			if (parent == null) return null;
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && (localName == null || string.Equals(node.LocalName, localName, StringComparison.OrdinalIgnoreCase)))
					return (XmlElement)node;
			return null;
		}

		private static IEnumerable<XmlElement> Children(XmlNode parent, string localName)
		{
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && (localName == null || string.Equals(node.LocalName, localName, StringComparison.OrdinalIgnoreCase)))
					yield return (XmlElement)node;
		}

		private static string Text(XmlNode parent, string localName)
		{
			XmlElement element = Child(parent, localName);
			return element == null ? null : element.InnerText;
		}

		private static string Escape(string text) { return System.Security.SecurityElement.Escape(text ?? ""); }

		private string Answer(XmlElement operation, XmlElement header)
		{
			string name = operation.LocalName;
			if (name == "login")
				return Login(operation);
			string session = header == null ? null : Text(Child(header, "SessionHeader"), "sessionId");
			if (session == null || !sessions.Contains(session))
				throw new Fault("INVALID_SESSION_ID", "Invalid Session ID found in SessionHeader: Illegal Session");
			switch (name)
			{
				case "logout": sessions.Remove(session); return "<logoutResponse/>";
				case "describeGlobal": return DescribeGlobal();
				case "describeSObject": return DescribeSObject(Text(operation, "sObjectType"));
				case "query": return Query(Text(operation, "queryString"), header);
				case "queryMore": return QueryMore(Text(operation, "queryLocator"));
				case "create": return Save("create", operation, null);
				case "update": return Save("update", operation, null);
				case "upsert": return Save("upsert", operation, Text(operation, "externalIDFieldName"));
				case "delete": return Delete(operation);
				case "getDeleted": return GetDeleted(operation);
				default: throw new Fault("INVALID_OPERATION", "The operation " + name + " is not supported.");
			}
		}

		private string Login(XmlElement operation)
		{
			if (Text(operation, "username") != User || Text(operation, "password") != Password)
				throw new Fault("INVALID_LOGIN", "Invalid username, password, security token; or user locked out.");
			string session = Guid.NewGuid().ToString("N");
			sessions.Add(session);
			string server = "http://127.0.0.1:" + port + "/services/Soap/c/40.0/00D000000000001";
			return "<loginResponse><result><metadataServerUrl>http://127.0.0.1:" + port + "/services/Soap/m/40.0/00D000000000001</metadataServerUrl>"
				+ "<passwordExpired>false</passwordExpired><sandbox>false</sandbox><serverUrl>" + server + "</serverUrl><sessionId>" + session
				+ "</sessionId><userId>005000000000001</userId><userInfo><userName>" + Escape(User) + "</userName></userInfo></result></loginResponse>";
		}

		private SObject Object(string name)
		{
			SObject sobject;
			if (name == null || !objects.TryGetValue(name, out sobject))
				throw new Fault("INVALID_TYPE", "sObject type '" + name + "' is not supported.");
			return sobject;
		}

		private string DescribeGlobal()
		{
			StringBuilder reply = new StringBuilder("<describeGlobalResponse><result><encoding>UTF-8</encoding><maxBatchSize>200</maxBatchSize>");
			foreach (SObject sobject in objects.Values.OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase))
				reply.Append("<sobjects><createable>true</createable><deletable>true</deletable><label>").Append(Escape(sobject.Name)).Append("</label><name>")
					.Append(Escape(sobject.Name)).Append("</name><queryable>true</queryable><replicateable>true</replicateable><updateable>true</updateable></sobjects>");
			return reply.Append("</result></describeGlobalResponse>").ToString();
		}

		/// <summary>The type of a field: Id, dates of the system, else by the values it holds.</summary>
		private static string[] TypeOf(SObject sobject, string field)
		{
			if (field.Equals("Id", StringComparison.OrdinalIgnoreCase)) return new[] { "id", "tns:ID" };
			if (new[] { "CreatedDate", "LastModifiedDate", "SystemModstamp" }.Contains(field, StringComparer.OrdinalIgnoreCase)) return new[] { "datetime", "xsd:dateTime" };
			// Types are guessed from the values stored, not from a schema as in Salesforce. A
			// field with no values yet describes as string, and one whose values all parse as
			// numbers describes as double.
			List<string> values = sobject.Records.Select(r => { string v; return r.TryGetValue(field, out v) ? v : null; }).Where(v => !string.IsNullOrEmpty(v)).ToList();
			double number;
			if (values.Count > 0 && values.All(v => v == "true" || v == "false")) return new[] { "boolean", "xsd:boolean" };
			if (values.Count > 0 && values.All(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out number))) return new[] { "double", "xsd:double" };
			return new[] { "string", "xsd:string" };
		}

		private string DescribeSObject(string name)
		{
			SObject sobject = Object(name);
			StringBuilder reply = new StringBuilder("<describeSObjectResponse><result><createable>true</createable>");
			foreach (string field in sobject.Fields)
			{
				string[] type = TypeOf(sobject, field);
				bool system = new[] { "Id", "CreatedDate", "LastModifiedDate", "SystemModstamp" }.Contains(field, StringComparer.OrdinalIgnoreCase);
				reply.Append("<fields><createable>").Append(system ? "false" : "true").Append("</createable><defaultedOnCreate>").Append(system ? "true" : "false")
					.Append("</defaultedOnCreate><digits>0</digits><label>").Append(Escape(field)).Append("</label><length>").Append(type[0] == "string" ? "255" : type[0] == "id" ? "18" : "0")
					.Append("</length><name>").Append(Escape(field)).Append("</name><nameField>").Append(field.Equals("Name", StringComparison.OrdinalIgnoreCase) ? "true" : "false")
					.Append("</nameField><nillable>").Append(system ? "false" : "true").Append("</nillable><precision>").Append(type[0] == "double" ? "18" : "0")
					.Append("</precision><scale>").Append(type[0] == "double" ? "2" : "0").Append("</scale><soapType>").Append(type[1]).Append("</soapType><type>").Append(type[0])
					.Append("</type><unique>false</unique><updateable>").Append(system ? "false" : "true").Append("</updateable></fields>");
			}
			return reply.Append("<name>").Append(Escape(sobject.Name)).Append("</name><queryable>true</queryable></result></describeSObjectResponse>").ToString();
		}

		private string Query(string soql, XmlElement header)
		{
			int batch = PageSize;
			string asked = header == null ? null : Text(Child(header, "QueryOptions"), "batchSize");
			int size;
			// Any positive batch size below PageSize is honoured, and the default is 2000.
			// Salesforce pages in 200 to 2000 rows, with 500 by default.
			if (asked != null && int.TryParse(asked, out size) && size > 0 && size < batch) batch = size;
			Soql query = new Soql(soql);
			SObject sobject = Object(query.From);
			foreach (string field in query.Fields.Concat(query.Order.Select(o => o.Key)))
				if (!sobject.Fields.Contains(field, StringComparer.OrdinalIgnoreCase) && !query.IsCount)
					throw new Fault("INVALID_FIELD", "No such column '" + field + "' on entity '" + sobject.Name + "'.");
			IEnumerable<Dictionary<string, string>> rows = sobject.Records.Where(r => query.Where == null || query.Where(r));
			foreach (KeyValuePair<string, bool> order in query.Order.AsEnumerable().Reverse())
			{
				KeyValuePair<string, bool> o = order;
				rows = o.Value ? rows.OrderByDescending(r => Key(r, o.Key), Comparer) : rows.OrderBy(r => Key(r, o.Key), Comparer);
			}
			List<Dictionary<string, string>> list = rows.Skip(query.Offset).Take(query.Limit < 0 ? int.MaxValue : query.Limit).ToList();
			if (query.IsCount)
				return "<queryResponse><result><done>true</done><queryLocator xsi:nil=\"true\"/><size>" + list.Count + "</size></result></queryResponse>";
			List<Dictionary<string, string>> projected = list.Select(r => query.Fields.ToDictionary(f => sobject.Fields.First(x => x.Equals(f, StringComparison.OrdinalIgnoreCase)), f => { string v; return r.TryGetValue(f, out v) ? v : null; })).ToList();
			projected.ForEach(r => r["@type"] = sobject.Name);
			return Page("queryResponse", projected, batch, projected.Count);
		}

		private string Page(string response, List<Dictionary<string, string>> rows, int batch, int total)
		{
			List<Dictionary<string, string>> first = rows.Take(batch).ToList();
			string locator = null;
			if (rows.Count > batch)
			{
				locator = "01g" + Guid.NewGuid().ToString("N").Substring(0, 15) + "-" + batch;
				pages[locator] = rows.Skip(batch).ToList();
			}
			StringBuilder reply = new StringBuilder("<" + response + "><result xsi:type=\"QueryResult\"><done>").Append(locator == null ? "true" : "false").Append("</done>");
			reply.Append(locator == null ? "<queryLocator xsi:nil=\"true\"/>" : "<queryLocator>" + locator + "</queryLocator>");
			foreach (Dictionary<string, string> row in first)
			{
				reply.Append("<records xsi:type=\"sf:").Append(row["@type"]).Append("\">");
				foreach (KeyValuePair<string, string> field in row)
					if (field.Key != "@type")
						reply.Append(field.Value == null ? "<sf:" + field.Key + " xsi:nil=\"true\"/>" : "<sf:" + field.Key + ">" + Escape(field.Value) + "</sf:" + field.Key + ">");
				reply.Append("</records>");
			}
			return reply.Append("<size>").Append(total).Append("</size></result></" + response + ">").ToString();
		}

		private string QueryMore(string locator)
		{
			List<Dictionary<string, string>> rest;
			if (locator == null || !pages.TryGetValue(locator, out rest))
				throw new Fault("INVALID_QUERY_LOCATOR", "invalid query locator");
			pages.Remove(locator);
			int batch = int.Parse(locator.Substring(locator.LastIndexOf('-') + 1), CultureInfo.InvariantCulture);
			// Size here counts only the rows still left. In Salesforce every page reports the
			// total of the whole query.
			return Page("queryMoreResponse", rest, batch, rest.Count);
		}

		private static readonly IComparer<string> Comparer = Comparer<string>.Create((a, b) =>
		{
			double x, y;
			if (a != null && b != null && double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				return x.CompareTo(y);
			if (a == null) return b == null ? 0 : -1;
			if (b == null) return 1;
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		});

		private static string Key(Dictionary<string, string> record, string field) { string v; return record.TryGetValue(field, out v) ? v : null; }

		private string Result(string id, string code, string message, bool? created)
		{
			if (code != null)
				return "<result><errors><message>" + Escape(message) + "</message><statusCode>" + code + "</statusCode></errors><id xsi:nil=\"true\"/><success>false</success></result>";
			return "<result>" + (created.HasValue ? "<created>" + (created.Value ? "true" : "false") + "</created>" : "") + "<id>" + id + "</id><success>true</success></result>";
		}

		/// <summary>create / update / upsert: one result per sObjects element.</summary>
		private string Save(string action, XmlElement operation, string externalId)
		{
			StringBuilder reply = new StringBuilder("<" + action + "Response>");
			foreach (XmlElement element in Children(operation, "sObjects"))
			{
				string type = element.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
				type = type.Substring(type.IndexOf(':') + 1);
				SObject sobject = Object(type);
				Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				List<string> nulls = new List<string>();
				foreach (XmlElement field in Children(element, null))
				{
					if (field.LocalName == "fieldsToNull") nulls.Add(field.InnerText);
					else values[field.LocalName] = field.InnerText;
				}
				string bad = values.Keys.Concat(nulls).FirstOrDefault(f => !sobject.Fields.Contains(f, StringComparer.OrdinalIgnoreCase));
				if (bad != null)
				{
					reply.Append(Result(null, "INVALID_FIELD", "No such column '" + bad + "' on sobject of type " + sobject.Name, null));
					continue;
				}
				Dictionary<string, string> record = null;
				string id;
				if (action == "update" || action == "upsert")
				{
					string keyField = action == "update" ? "Id" : externalId;
					string key;
					values.TryGetValue(keyField ?? "Id", out key);
					record = key == null ? null : sobject.Records.FirstOrDefault(r => string.Equals(Key(r, keyField), key, StringComparison.OrdinalIgnoreCase));
					if (record == null && action == "update")
					{
						reply.Append(Result(null, key == null ? "MISSING_ARGUMENT" : "ENTITY_IS_DELETED", key == null ? "Id not specified in an update call" : "entity is deleted", null));
						continue;
					}
				}
				bool created = record == null;
				if (created)
				{
					// An Id sent with create is dropped silently, where Salesforce rejects the
					// call.
					values.Remove("Id");
					id = AddRecord(sobject.Name, values);
					record = sobject.Records.Last();
				}
				else
				{
					// Fields that describe as not updateable, such as CreatedDate, are written
					// anyway. Salesforce rejects them.
					foreach (KeyValuePair<string, string> pair in values)
						if (!pair.Key.Equals("Id", StringComparison.OrdinalIgnoreCase))
							record[pair.Key] = pair.Value;
					record["LastModifiedDate"] = record["SystemModstamp"] = Now();
					id = record["Id"];
				}
				foreach (string field in nulls)
					record[field] = null;
				reply.Append(Result(id, null, null, action == "upsert" ? (bool?)created : null));
			}
			return reply.Append("</" + action + "Response>").ToString();
		}

		private string Delete(XmlElement operation)
		{
			StringBuilder reply = new StringBuilder("<deleteResponse>");
			foreach (XmlElement element in Children(operation, "ids"))
			{
				string id = element.InnerText;
				SObject owner = objects.Values.FirstOrDefault(o => o.Records.Any(r => r["Id"] == id));
				if (owner == null)
				{
					reply.Append(Result(null, "ENTITY_IS_DELETED", "entity is deleted", null));
					continue;
				}
				owner.Records.RemoveAll(r => r["Id"] == id);
				deleted.Add(new[] { owner.Name, id, Now() });
				reply.Append(Result(id, null, null, null));
			}
			return reply.Append("</deleteResponse>").ToString();
		}

		private string GetDeleted(XmlElement operation)
		{
			SObject sobject = Object(Text(operation, "sObjectType"));
			DateTime start = DateTime.Parse(Text(operation, "startDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			DateTime end = DateTime.Parse(Text(operation, "endDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			StringBuilder reply = new StringBuilder("<getDeletedResponse><result>");
			foreach (string[] entry in deleted)
			{
				DateTime when = DateTime.Parse(entry[2], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				if (entry[0].Equals(sobject.Name, StringComparison.OrdinalIgnoreCase) && when >= start.AddMinutes(-1) && when <= end.AddMinutes(1))
					reply.Append("<deletedRecords><deletedDate>").Append(entry[2]).Append("</deletedDate><id>").Append(entry[1]).Append("</id></deletedRecords>");
			}
			return reply.Append("<earliestDateAvailable>").Append(start.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture))
				.Append("</earliestDateAvailable><latestDateCovered>").Append(end.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture))
				.Append("</latestDateCovered></result></getDeletedResponse>").ToString();
		}

		/// <summary>
		/// A SOQL SELECT: SELECT fields|COUNT() FROM object [WHERE ...] [ORDER BY f [ASC|DESC], ...] [LIMIT n] [OFFSET n].
		/// </summary>
		private sealed class Soql
		{
			public readonly List<string> Fields = new List<string>();
			public string From;
			public Func<Dictionary<string, string>, bool> Where;
			public readonly List<KeyValuePair<string, bool>> Order = new List<KeyValuePair<string, bool>>();
			public int Limit = -1;
			public int Offset;
			public bool IsCount;
			private readonly List<string> tokens = new List<string>();
			private int position;

			public Soql(string text)
			{
				foreach (Match match in Regex.Matches(text, @"'(?:[^'\\]|\\.)*'|<=|>=|!=|<>|[(),=<>]|[^\s(),=<>!']+"))
					tokens.Add(match.Value);
				Expect("SELECT");
				do
				{
					string field = Next();
					if (field.Equals("COUNT", StringComparison.OrdinalIgnoreCase) && Peek() == "(") { Next(); Expect(")"); IsCount = true; continue; }
					Fields.Add(field);
				} while (Accept(","));
				Expect("FROM");
				From = Next();
				if (Accept("WHERE")) Where = Or();
				if (Accept("ORDER"))
				{
					Expect("BY");
					do
					{
						string field = Next();
						bool descending = Accept("DESC");
						if (!descending) Accept("ASC");
						// NULLS FIRST or LAST is read and ignored, unlike Salesforce, which
						// honours it. Nulls always compare lowest, so they come first ascending
						// and last descending.
						if (Accept("NULLS")) Next();
						Order.Add(new KeyValuePair<string, bool>(field, descending));
					} while (Accept(","));
				}
				if (Accept("LIMIT")) Limit = int.Parse(Next(), CultureInfo.InvariantCulture);
				if (Accept("OFFSET")) Offset = int.Parse(Next(), CultureInfo.InvariantCulture);
				if (position < tokens.Count) throw new Fault("MALFORMED_QUERY", "unexpected token: '" + tokens[position] + "'");
			}

			private string Peek() { return position < tokens.Count ? tokens[position] : null; }
			private string Next()
			{
				if (position >= tokens.Count) throw new Fault("MALFORMED_QUERY", "unexpected end of query");
				return tokens[position++];
			}
			private bool Accept(string word)
			{
				if (position < tokens.Count && tokens[position].Equals(word, StringComparison.OrdinalIgnoreCase)) { position++; return true; }
				return false;
			}
			private void Expect(string word)
			{
				if (!Accept(word)) throw new Fault("MALFORMED_QUERY", "expecting '" + word + "', found '" + Peek() + "'");
			}

			private Func<Dictionary<string, string>, bool> Or()
			{
				Func<Dictionary<string, string>, bool> left = And();
				while (Accept("OR")) { Func<Dictionary<string, string>, bool> a = left, b = And(); left = r => a(r) || b(r); }
				return left;
			}
			private Func<Dictionary<string, string>, bool> And()
			{
				Func<Dictionary<string, string>, bool> left = Not();
				while (Accept("AND")) { Func<Dictionary<string, string>, bool> a = left, b = Not(); left = r => a(r) && b(r); }
				return left;
			}
			private Func<Dictionary<string, string>, bool> Not()
			{
				if (Accept("NOT")) { Func<Dictionary<string, string>, bool> inner = Not(); return r => !inner(r); }
				if (Accept("(")) { Func<Dictionary<string, string>, bool> inner = Or(); Expect(")"); return inner; }
				string field = Next();
				string op = Next().ToUpperInvariant();
				if (op == "NOT") { Expect("IN"); op = "NOT IN"; }
				if (op == "IN" || op == "NOT IN")
				{
					Expect("(");
					List<string> values = new List<string>();
					do values.Add(Literal(Next())); while (Accept(","));
					Expect(")");
					bool negate = op == "NOT IN";
					return r => values.Any(v => string.Equals(Key(r, field), v, StringComparison.OrdinalIgnoreCase)) != negate;
				}
				string value = Literal(Next());
				switch (op)
				{
					case "=": return r => Compare(Key(r, field), value) == 0;
					case "!=": case "<>": return r => Compare(Key(r, field), value) != 0;
					case "<": return r => Key(r, field) != null && Compare(Key(r, field), value) < 0;
					case "<=": return r => Key(r, field) != null && Compare(Key(r, field), value) <= 0;
					case ">": return r => Key(r, field) != null && Compare(Key(r, field), value) > 0;
					case ">=": return r => Key(r, field) != null && Compare(Key(r, field), value) >= 0;
					case "LIKE":
						Regex like = new Regex("^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
						return r => Key(r, field) != null && like.IsMatch(Key(r, field));
					default: throw new Fault("MALFORMED_QUERY", "unexpected operator: " + op);
				}
			}

			private static int Compare(string a, string b)
			{
				if (a == null || b == null) return a == null && b == null ? 0 : 1;
				DateTime x, y;
				if (a.Length >= 10 && b.Length >= 10 && char.IsDigit(a[0]) && a[4] == '-' && b[4] == '-'
					&& DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out x) && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out y))
					return x.CompareTo(y);
				return Comparer.Compare(a, b);
			}

			private static string Literal(string token)
			{
				if (token.Equals("null", StringComparison.OrdinalIgnoreCase)) return null;
				if (token.Length >= 2 && token[0] == '\'')
					return Regex.Replace(token.Substring(1, token.Length - 2), @"\\(.)", "$1");
				return token;
			}
		}
	}
}
