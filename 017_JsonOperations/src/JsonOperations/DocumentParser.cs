using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonOperations
{
	/// <summary>
	/// The JSON engine of the operations, on Newtonsoft.Json: takes the document text as it
	/// arrives (Parse), and at the end (Finish) cuts it into rows at the repeat elements (JSONPath
	/// "$.a.b" or path "/json/a/b"), flattens each row into name/value pairs (nested names joined by
	/// the path delimiter, arrays kept as JSON text) and hands the rows to the row processor a page
	/// at a time. Called under plain names (JsonRequestOperation) and short ones (JsonGetOperation).
	/// </summary>
	internal class DocumentParser
	{
		public static string DefaultAggregateFormat = "json";

		private readonly ICommandContext context;
		private readonly StringBuilder text = new StringBuilder();
		private IRowProcessor processor;
		private int pageSize = 1000;
		private char pathDelimiter = '_';
		private string pushPrefix = "";
		private bool getAllTags = true;
		private bool finished;
		private ObjectDictionary valueMap = new ObjectDictionary();
		private ItemList<string> repeatElements = new ItemList<string>();
		private readonly ResultMap<string, ColumnList<string>> results = new ResultMap<string, ColumnList<string>>();
		// Options the operations set and this engine keeps as given.
		private readonly Dictionary<string, object> options = new Dictionary<string, object>();

		public DocumentParser(ICommandContext context)
		{
			this.context = context;
		}

		public void SetRowProcessor(IRowProcessor value) { processor = value; }
		public void ii(IRowProcessor value) { processor = value; }
		/// <summary>
		/// A page size of zero or less falls back to 1000.
		/// </summary>
		public void SetPageSize(int value) { pageSize = value > 0 ? value : 1000; }
		public void iL(int value) { SetPageSize(value); }
		public void SetPathDelimiter(char value) { pathDelimiter = value; }
		public void ix(char value) { pathDelimiter = value; }
		public void SetPushPrefix(string value) { pushPrefix = value ?? ""; }
		public void SetSubRepeatElements(ItemList<string> value) { options["subrepeatelements"] = value; }
		public void a(ItemList<string> value) { SetSubRepeatElements(value); }
		public void SetIndexParentNodes(bool value) { options["indexparentnodes"] = value; }
		public void D(bool value) { SetIndexParentNodes(value); }
		public void SetUseVectorItems(bool value) { options["usevectoritems"] = value; }
		public void F(bool value) { options["F"] = value; }
		public void o(bool value) { options["o"] = value; }
		public void ij(bool value) { options["ij"] = value; }
		public void x(bool value) { options["x"] = value; }
		public void p(bool value) { options["p"] = value; }
		public void SetPushRepeatElementOrder(bool value) { options["pushrepeatelementorder"] = value; }
		public void SetPushRepeatElementName(bool value, string attrName) { options["pushrepeatelementname"] = value; }
		public void SetElementArrayMap(ObjectDictionary value) { options["elementarraymap"] = value; }
		public void SetFlattenRepeatElementDepth(int value) { options["flattenrepeatelementdepth"] = value; }
		public void SetAggregateMap(ObjectDictionary value) { options["aggregatemap"] = value; }
		public void SetAggregateFormat(string value) { options["aggregateformat"] = value; }
		public void SetDelimitedMap(ObjectDictionary value) { options["delimitedmap"] = value; }
		public void SetFieldDelimiter(string value) { options["fielddelimiter"] = value; }
		public void SetMaxArrayDepth(int value) { options["maxarraydepth"] = value; }
		public void SetIncludeZeroIndexes(bool value) { options["includezeroindexes"] = value; }
		public void SetTrimStartingParentIndexes(bool value) { options["trimstartingparentindexes"] = value; }
		public void SetPushEmptyArrayObjects(bool value) { options["pushemptyarrayobjects"] = value; }
		public void SetPushMissingArrayElements(bool value) { options["pushmissingarrayelements"] = value; }
		public void SetPrimitiveCollectionMode(string value) { options["primitivecollectionmode"] = value; }

		/// <summary>valueMap: path → name of single values to report (GetResults); the repeat elements; whether every row gets every name.</summary>
		public void Configure(ObjectDictionary map, ItemList<string> repeat, bool allTags)
		{
			valueMap = map ?? new ObjectDictionary();
			repeatElements = repeat ?? new ItemList<string>();
			getAllTags = allTags;
		}

		public void o(ObjectDictionary map, ItemList<string> repeat, bool allTags) { Configure(map, repeat, allTags); }

		public ResultMap<string, ColumnList<string>> GetResults() { return results; }
		public ResultMap<string, ColumnList<string>> k() { return results; }

		public void Parse(string chunk)
		{
			// Chunks that arrive after Finish are ignored.
			if (!finished)
				text.Append(chunk);
		}

		public void Finish()
		{
			// Finish runs once; later calls return at once.
			if (finished)
				return;
			finished = true;
			JToken root;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(text.ToString())))
				{
					// Date-like strings stay as their raw text, and fractions parse as decimal, so
					// 0.1 keeps its exact digits.
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Decimal;
					root = JToken.ReadFrom(reader);
					// Only comments may follow the root value; any other token is an error.
					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment)
							throw new JsonReaderException("Additional text found in JSON after the document ended (line " + reader.LineNumber + ", position " + reader.LinePosition + ").");
					}
				}
			}
			catch (JsonException e)
			{
				throw new OperationException("JSONParse", "The JSON document is malformed: " + e.Message);
			}

			foreach (System.Collections.DictionaryEntry entry in valueMap)
			{
				ColumnList<string> found = new ColumnList<string>();
				foreach (JToken token in Select(root, (string)entry.Key))
					found.Add(ValueOf(token));
				// A name is reported only when its path matched at least one token.
				if (found.Count() > 0)
					results.t((string)entry.Value, found);
			}

			List<DataRow2> rows = new List<DataRow2>();
			List<string> allNames = new List<string>();
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			List<string> paths = new List<string>(repeatElements);
			// With no repeat elements, the root is the only row source. A root array gives one row
			// per element.
			if (paths.Count == 0)
				paths.Add("/");
			foreach (string path in paths)
			{
				foreach (JToken item in Select(root, path))
				{
					// A selected array gives one row per element, and scalar elements take the
					// name of the property that holds the array. For {"items":[1,2]} and
					// "/json/items", this gives rows items=1 and items=2.
					if (item.Type == JTokenType.Array)
					{
						foreach (JToken element in item)
							rows.Add(ToRow(element, item, allNames, seen));
					}
					else
					{
						rows.Add(ToRow(item, item.Parent, allNames, seen));
					}
				}
			}

			// Without a row processor, rows are built and then dropped, while GetResults is still
			// filled.
			if (processor == null)
				return;
			processor.Initialize(context);
			ItemList<DataRow2> page = new ItemList<DataRow2>();
			foreach (DataRow2 row in rows)
			{
				DataRow2 pushed = row;
				// allNames is complete only after every row is built. This is why all rows are
				// collected before the first push. Names a row lacks are filled with row.PG(name).
				if (getAllTags)
				{
					pushed = new DataRow2();
					foreach (string name in allNames)
						pushed.AddValue(name, row.PG(name));
				}
				page.Add(pushed);
				// Rows go out in full pages and then one remainder: 2500 rows with page size 1000
				// push 1000, 1000 and 500.
				if (page.Count >= pageSize)
				{
					processor.PushRows(page);
					page = new ItemList<DataRow2>();
				}
			}
			if (page.Count > 0)
				processor.PushRows(page);
		}

		private DataRow2 ToRow(JToken item, JToken container, List<string> allNames, HashSet<string> seen)
		{
			DataRow2 row = new DataRow2();
			if (item.Type == JTokenType.Object)
				Flatten((JObject)item, "", row);
			else
				row.AddValue(pushPrefix + NameOf(container), ValueOf(item));
			foreach (string name in row.GetNames())
			{
				// Names are matched without case, so "Id" and "id" form one column, spelled as
				// first seen.
				if (seen.Add(name))
					allNames.Add(name);
			}
			return row;
		}

		private void Flatten(JObject item, string prefix, DataRow2 row)
		{
			foreach (JProperty property in item.Properties())
			{
				string name = prefix + property.Name;
				// Non-empty objects are flattened with the delimiter, so {"a":{"b":1}} gives a_b =
				// "1". Empty objects and arrays stay as JSON text.
				if (property.Value.Type == JTokenType.Object && ((JObject)property.Value).Count > 0)
					Flatten((JObject)property.Value, name + pathDelimiter, row);
				else
					row.AddValue(pushPrefix + name, ValueOf(property.Value));
			}
		}

		private static string NameOf(JToken container)
		{
			// A root value has no parent property and is named "value".
			JProperty property = container == null ? null : container.Parent as JProperty;
			if (container is JProperty)
				property = (JProperty)container;
			return property != null ? property.Name : "value";
		}

		/// <summary>A value as text: strings raw, numbers and booleans in JSON form, null as null, objects and arrays as JSON.</summary>
		private static string ValueOf(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.String:
					return (string)token;
				case JTokenType.Object:
				case JTokenType.Array:
					return token.ToString(Formatting.None);
				default:
					// Numbers and booleans keep their JSON text. Quotes are trimmed from other
					// token types.
					return token.ToString(Formatting.None).Trim('"');
			}
		}

		/// <summary>The tokens a repeat element names: JSONPath ("$.a.b[*]") or path ("/json/a/b", "/" the root).</summary>
		private static IEnumerable<JToken> Select(JToken root, string path)
		{
			path = path.Trim();
			if (path.StartsWith("$"))
				return root.SelectTokens(path);
			string[] steps = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			// A leading "json" step is dropped, so "/json/a/b" becomes $['a']['b'] and "/" becomes
			// $. Quotes in step names are escaped with a backslash.
			int start = steps.Length > 0 && steps[0] == "json" ? 1 : 0;
			StringBuilder jsonPath = new StringBuilder("$");
			for (int i = start; i < steps.Length; i++)
				jsonPath.Append("['").Append(steps[i].Replace("'", "\\'")).Append("']");
			return root.SelectTokens(jsonPath.ToString());
		}
	}
}
