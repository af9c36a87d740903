using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AssetPaths
{
	/// <summary>
	/// The operations the scripts call: rsb:call op="twitteradoOperation" runs the class its
	/// operationname attribute names. Where one name covers several REST calls, the inputs pick the
	/// class (Tweets: searchterms = search, list_id/slug = list statuses, else the home timeline;
	/// an insert with retweetid = retweet, else a new tweet).
	/// </summary>
	internal static class OperationRegistry
	{
		private static readonly Dictionary<string, Func<OperationContext, IOperation>> operations =
			new Dictionary<string, Func<OperationContext, IOperation>>(StringComparer.OrdinalIgnoreCase);

		static OperationRegistry() {
			// Order matters: searchterms wins over list_id or slug, and both win over the home
			// timeline.
			Register("twitterStatusHomeTimeline", c =>
				!TextHelper.IsEmpty(c.GetInput("searchterms")) ? new SearchTweets()
				: !TextHelper.IsEmpty(c.GetInput("list_id")) || !TextHelper.IsEmpty(c.GetInput("slug")) ? (IOperation)new ListStatuses()
				: new HomeTimeline());
			Register("twitterStatusMentions", c => new MentionsTimeline());
			Register("twitterStatusRetweetsOfMe", c => new RetweetsOfMe());
			Register("twitterListAll", c => new ListShow());
			Register("twitterListSubscribers", c => new ListSubscribers());
			Register("twitterStatusDelete", c => new StatusDestroy());
			// The retweet reads its target from id, so retweetid is copied there before
			// StatusRetweet is made.
			Register("twitterStatusUpdate", c => {
				if (TextHelper.IsEmpty(c.GetInput("retweetid")))
					return new StatusUpdate();
				c.SetInput("id", c.GetInput("retweetid"));
				return new StatusRetweet();
			});
			Register("twitterRateLimitStatus", c => new RateLimitStatus());
		}

		public static void Register(string operationName, Func<OperationContext, IOperation> factory) {
			// A later registration under the same name replaces the earlier one; names ignore
			// case.
			operations[operationName] = factory;
		}

		public static IOperation Create(string operationName, OperationContext context) {
			Func<OperationContext, IOperation> factory;
			// A script that sets no operationname arrives here with null and gets the same error.
			if (operationName == null || !operations.TryGetValue(operationName, out factory))
				throw new OperationException("The operation '" + operationName + "' is not supported.");
			return factory(context);
		}
	}

	/// <summary>A column of a table script: its attr line.</summary>
	internal sealed class ScriptColumn
	{
		public string Name;
		public string OutputName;
		public string Type;
		public bool IsKey;
		public bool IsReadonly;
		public bool IsInput;
		public int Size;

		public System.Data.DbType DbType {
			get {
				switch (Type) {
					case "boolean": return System.Data.DbType.Boolean;
					case "int": case "integer": return System.Data.DbType.Int32;
					case "long": return System.Data.DbType.Int64;
					case "double": case "decimal": return System.Data.DbType.Double;
					case "datetime": return System.Data.DbType.DateTime;
					default: return System.Data.DbType.String;
				}
			}
		}
	}

	/// <summary>
	/// A table (.RSD) or procedure (.RSB) script of the catalog, read for what it declares: the
	/// columns (attr) and inputs, and per method the operationname it calls, the _input values it
	/// sets and the rsb:throw it raises.
	/// </summary>
	internal sealed class TwitterScript
	{
		private static readonly Regex AttrPattern = new Regex("<(attr|input|output)\\s([^>]*)>", RegexOptions.Singleline);
		/// <summary>
		/// Values may be double-quoted, single-quoted or bare. Names may carry a prefix, as in
		/// xs:type.
		/// </summary>
		private static readonly Regex ValuePattern = new Regex("([\\w:]+)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s/>]+))");
		private static readonly Regex MethodPattern = new Regex("<rsb:script method=\"(\\w+)\">(.*?)</rsb:script>", RegexOptions.Singleline);
		private static readonly Regex SetPattern = new Regex("<rsb:set attr=\"(?:_input\\.)?(\\w+)\" value=\"([^\"]*)\"\\s*/>", RegexOptions.IgnoreCase);
		private static readonly Regex ThrowPattern = new Regex("<rsb:throw code=\"?(\\w+)\"? desc=\"([^\"]*)\"");

		public readonly string Name;
		public readonly bool IsProcedure;
		public readonly List<ScriptColumn> Columns = new List<ScriptColumn>();
		private readonly string text;

		private TwitterScript(string name, string text, bool isProcedure) {
			Name = name;
			this.text = text;
			IsProcedure = isProcedure;
			foreach (Match match in AttrPattern.Matches(text)) {
				Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (Match value in ValuePattern.Matches(match.Groups[2].Value))
					values[value.Groups[1].Value] = value.Groups[2].Success ? value.Groups[2].Value : value.Groups[3].Success ? value.Groups[3].Value : value.Groups[4].Value;
				string columnName;
				// Names containing @ or ending in # are skipped. A repeated name keeps only its
				// first declaration, compared ignoring case.
				if (!values.TryGetValue("name", out columnName) || columnName.Contains("@") || columnName.EndsWith("#"))
					continue;
				string kind = match.Groups[1].Value;
				if (Columns.Exists(c => TextHelper.Lg(c.Name, columnName)))
					continue;
				ScriptColumn column = new ScriptColumn();
				column.Name = columnName;
				// Defaults: the lower-cased name as output name, type string and size 2000. A
				// column is read-only unless readonly is given as something other than true.
				column.OutputName = values.ContainsKey("other:outputname") ? values["other:outputname"] : columnName.ToLowerInvariant();
				column.Type = values.ContainsKey("xs:type") ? values["xs:type"] : "string";
				// Only the exact value true, case included, marks a key.
				column.IsKey = values.ContainsKey("key") && values["key"] == "true";
				column.IsReadonly = !values.ContainsKey("readonly") || values["readonly"] == "true";
				column.IsInput = kind == "input";
				column.Size = (int)TextHelper.ToLong(values.ContainsKey("columnsize") ? values["columnsize"] : null, 2000L);
				Columns.Add(column);
			}
		}

		public static TwitterScript GetTable(string name) {
			string text = ScriptCatalog.GetTwitter().GetScript(name + ".RSD");
			return text == null ? null : new TwitterScript(name, text, false);
		}

		public static TwitterScript GetProcedure(string name) {
			string text = ScriptCatalog.GetTwitter().GetScript(name + ".RSB");
			return text == null ? null : new TwitterScript(name, text, true);
		}

		public ScriptColumn FindColumn(string name) {
			return Columns.Find(c => TextHelper.Lg(c.Name, name));
		}

		/// <summary>The part of the script run for the method (a procedure has one part).</summary>
		private string GetMethodScript(string method) {
			// A procedure ignores the method. A table with no matching rsb:script part throws.
			if (IsProcedure)
				return text;
			foreach (Match match in MethodPattern.Matches(text))
				if (TextHelper.Lg(match.Groups[1].Value, method))
					return match.Groups[2].Value;
			throw new OperationException("The table " + Name + " does not support " + method + ".");
		}

		/// <summary>
		/// Runs the script's operation for the method with the inputs (names as the script gives
		/// them) and returns its rows, one column per declared column.
		/// </summary>
		public DataTable Run(string method, IDictionary<string, string> inputs, ConnectionSettings settings) {
			string script = GetMethodScript(method);
			Match thrown = ThrowPattern.Match(script);
			// An rsb:throw in the method's part fails with its description before any operation
			// runs.
			if (thrown.Success)
				throw new OperationException(thrown.Groups[2].Value);
			OperationContext context = new OperationContext(settings);
			string operationName = null;
			// Only operationname and _input. sets are used, and a later set of the same name wins.
			foreach (Match set in SetPattern.Matches(script)) {
				if (TextHelper.Lg(set.Groups[1].Value, "operationname"))
					operationName = set.Groups[2].Value;
				else if (set.Value.IndexOf("_input.", StringComparison.OrdinalIgnoreCase) >= 0)
					context.SetInput(set.Groups[1].Value, set.Groups[2].Value);
			}
			// Caller inputs come after the script's own, so they override them; their names are
			// lower-cased first.
			foreach (KeyValuePair<string, string> input in inputs)
				context.SetInput(input.Key.ToLowerInvariant(), input.Value);
			IOperation operation = OperationRegistry.Create(operationName, context);
			operation.Execute(context);

			DataTable table = CreateTable();
			foreach (CachedRow row in context.GetRows()) {
				DataRow dataRow = table.NewRow();
				foreach (ScriptColumn column in Columns) {
					object value = row.Get(column.OutputName);
					string input;
					// A value missing from a row falls back to the input of the same name, so
					// filter columns echo what was asked. NextPageToken falls back to the row's
					// nextpage.
					if (value == null && inputs.TryGetValue(column.Name, out input))
						value = input;
					if (value == null && TextHelper.Lg(column.Name, "NextPageToken"))
						value = row.Get("nextpage");
					dataRow[column.Name] = Convert(value, column.DbType);
				}
				table.Rows.Add(dataRow);
			}
			return table;
		}

		public DataTable CreateTable() {
			DataTable table = new DataTable(Name);
			foreach (ScriptColumn column in Columns) {
				DataColumn dataColumn = table.Columns.Add(column.Name, ClrType(column.DbType));
				// ExecuteSelect reads the input flag of every column, so every column must carry
				// it.
				dataColumn.ExtendedProperties["input"] = column.IsInput;
				dataColumn.ExtendedProperties["key"] = column.IsKey;
				dataColumn.ExtendedProperties["size"] = column.Size;
			}
			return table;
		}

		public static Type ClrType(System.Data.DbType type) {
			switch (type) {
				case System.Data.DbType.Boolean: return typeof(bool);
				case System.Data.DbType.Int32: return typeof(int);
				case System.Data.DbType.Int64: return typeof(long);
				case System.Data.DbType.Double: return typeof(double);
				case System.Data.DbType.DateTime: return typeof(DateTime);
				default: return typeof(string);
			}
		}

		/// <summary>Text to the column's type; a value that does not read as that type is null.</summary>
		public static object Convert(object value, System.Data.DbType type) {
			if (value == null || value == DBNull.Value)
				return DBNull.Value;
			string text = value.ToString();
			switch (type) {
				case System.Data.DbType.Boolean: bool b; return bool.TryParse(text, out b) ? (object)b : DBNull.Value;
				case System.Data.DbType.Int32: int i; return int.TryParse(text, out i) ? (object)i : DBNull.Value;
				case System.Data.DbType.Int64: long l; return long.TryParse(text, out l) ? (object)l : DBNull.Value;
				// Doubles are read in the invariant culture, so "1.5" parses whatever the
				// machine's locale.
				case System.Data.DbType.Double: double d; return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : DBNull.Value;
				case System.Data.DbType.DateTime:
					if (value is DateTime)
						return value;
					DateTime t;
					// The exact format puts the offset before the year. Anything else goes to
					// general parsing, and both results are turned into UTC.
					if (DateTime.TryParseExact(text, "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out t)
						|| DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out t))
						return t;
					return DBNull.Value;
				default: return text;
			}
		}
	}
}
