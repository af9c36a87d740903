using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AssetPaths
{
	internal interface IOperation
	{
		void Execute(OperationContext operationContext);
		string GetDescription();
	}

	/// <summary>
	/// An operation whose rows carry a nextpage token: buildOutput hands each row to SetNextPage,
	/// which sets the token and pushes the row.
	/// </summary>
	internal interface IPagedOperation
	{
		/// <summary>
		/// SetNextPage must push the row itself; buildOutput pushes none for a paged operation.
		/// </summary>
		void SetNextPage(OperationContext operationContext);
		/// <summary>
		/// Gets every row pushed to the context so far, after the last element is handled.
		/// </summary>
		void HandleResponse(ItemCollector<CachedRow> items);
	}

	/// <summary>One result row: output names (case ignored) to values, in the order set.</summary>
	internal sealed class CachedRow
	{
		private readonly List<string> names = new List<string>();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public void Set(string name, object value) {
			// Setting a name again replaces its value but keeps its first position.
			if (!values.ContainsKey(name))
				names.Add(name);
			values[name] = value;
		}

		public object Get(string name) {
			object value;
			return values.TryGetValue(name, out value) ? value : null;
		}

		public IList<string> GetNames() { return names; }
	}

	/// <summary>The connection properties an operation reads (names ignore case).</summary>
	internal sealed class ConnectionSettings : Dictionary<string, string>
	{
		public ConnectionSettings() : base(StringComparer.OrdinalIgnoreCase) { }

		public string Get(string name) {
			string value;
			return TryGetValue(name, out value) ? value : null;
		}
	}

	/// <summary>
	/// What one operation call gets (inputs, connection settings) and gives (pushed rows).
	/// </summary>
	internal sealed class OperationContext
	{
		private readonly ConnectionSettings settings;
		private readonly Dictionary<string, string> inputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly ItemCollector<CachedRow> rows = new ItemCollector<CachedRow>();
		private CachedRow current = new CachedRow();

		public OperationContext(ConnectionSettings settings) { this.settings = settings; }

		public ConnectionSettings GetConnectionSettings() { return settings; }

		/// <summary>An input not given reads as empty text, never null.</summary>
		public string GetInput(string name) {
			string value;
			// A missing input and an input set to null both read as "".
			return inputs.TryGetValue(name, out value) && value != null ? value : "";
		}

		public void SetInput(string name, string value) { inputs[name] = value; }

		public void SetOutput(string name, string value) { current.Set(name, value); }

		public CachedRow CurrentRow() { return current; }

		/// <summary>
		/// The pushed row is never changed again; later outputs go to a fresh row.
		/// </summary>
		public void PushRow() {
			rows.Add(current);
			current = new CachedRow();
		}

		public ItemCollector<CachedRow> GetRows() { return rows; }
	}

	/// <summary>
	/// The HTTP exchange of one operation: the last response text, and whether it ended cleanly.
	/// </summary>
	internal sealed class ConnectionLifeCycle
	{
		private readonly ConnectionSettings settings;
		private string response;
		private bool aborted;

		public ConnectionLifeCycle(ConnectionSettings settings) { this.settings = settings; }

		public ConnectionSettings GetSettings() { return settings; }

		public void SetResponse(string text) { response = text; }

		public string GetResponse() { return response; }

		/// <summary>
		/// False once Abort has run. Abort also drops the response text.
		/// </summary>
		public bool Close() { return !aborted; }

		public void Abort() { aborted = true; response = null; }
	}

	/// <summary>Request parameters in the order added.</summary>
	internal sealed class ColumnAttributes : List<KeyValuePair<string, string>>
	{
		/// <summary>
		/// Duplicate names stay as separate entries, in the order added.
		/// </summary>
		public void Add(string name, string value) { Add(new KeyValuePair<string, string>(name, value)); }
	}

	/// <summary>
	/// Path reader over a JSON document: "/json" is the root, "/json/a/b" walks members and
	/// "[n]" picks the n-th child (1-based) of an object or array.
	/// </summary>
	internal sealed class JsonReader : IDisposable
	{
		private JToken root;
		private JToken selected;
		private bool strict;

		public void Configure(string setting) { }

		public void SetStrict(bool strict) { this.strict = strict; }

		public void Load(string text) {
			// Dates stay as the text sent rather than becoming DateTime, so reading them gives
			// that text back.
			using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new StringReader(text)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
				root = JToken.ReadFrom(reader);
			selected = root;
		}

		public void SelectPath(string path) {
			JToken node = Find(path);
			if (node == null)
				throw new OperationException("The path '" + path + "' was not found.");
			selected = node;
		}

		public JToken Find(string path) {
			JToken node = root;
			// The first step names the root and is skipped. "/json/statuses/[2]" is the second
			// element of the root's "statuses" member.
			string[] steps = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 1; i < steps.Length && node != null; i++) {
				string step = steps[i];
				if (step.StartsWith("[") && step.EndsWith("]")) {
					// The text inside brackets must be an integer, or int.Parse throws. An index
					// out of range gives null.
					int index = int.Parse(step.Substring(1, step.Length - 2)) - 1;
					List<JToken> children = new List<JToken>(node.Children());
					node = index >= 0 && index < children.Count ? children[index] : null;
					// An object's children are its properties, so "[1]" on an object gives the
					// value of its first member.
					if (node is JProperty)
						node = ((JProperty)node).Value;
				} else {
					// A name step on anything but an object gives null, which ends the walk.
					node = node is JObject ? ((JObject)node)[step] : null;
				}
			}
			return node;
		}

		public int ChildCount() { return selected is JContainer ? ((JContainer)selected).Count : 0; }

		/// <summary>
		/// Empty at the root and for array elements, which have no property name.
		/// </summary>
		public string ElementName() { return selected.Parent is JProperty ? ((JProperty)selected.Parent).Name : ""; }

		public JToken Selected() { return selected; }

		public void Dispose() { root = null; selected = null; }
	}

	/// <summary>
	/// Sends the Twitter REST calls: OAuth 1.0a (HMAC-SHA1) signed, GET parameters in the query and
	/// POST parameters as a form body. The service address is https://api.twitter.com unless the
	/// APIBaseURL connection property names another one. A 429 reply is retried after its reset time
	/// when that wait is within MaxRateLimitDelay seconds.
	/// </summary>
	internal sealed class HttpTransport
	{
		internal const string DefaultBase = "https://api.twitter.com";

		public void Send(ConnectionLifeCycle cxnLifeCycle, string method, string url, ColumnAttributes args, OperationContext context) {
			ConnectionSettings settings = cxnLifeCycle.GetSettings();
			string apiBase = settings.Get("APIBaseURL");
			// Only URLs under the default address are moved. A trailing slash on APIBaseURL is
			// dropped so the path joins with one slash.
			if (!TextHelper.IsEmpty(apiBase) && url.StartsWith(DefaultBase))
				url = apiBase.TrimEnd('/') + url.Substring(DefaultBase.Length);
			// In seconds. The default of 0 means a 429 is never waited on.
			int maxDelay = (int)TextHelper.ToLong(settings.Get("MaxRateLimitDelay"), 0L);
			// In seconds, 60 by default; 0 or less leaves the request's own timeout. A value of 30
			// gives 30000 ms.
			int timeout = (int)TextHelper.ToLong(settings.Get("Timeout"), 60L);
			while (true) {
				string query = EncodeParameters(args);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(method == "GET" && query.Length > 0 ? url + "?" + query : url);
				request.Method = method;
				if (timeout > 0)
					request.Timeout = timeout * 1000;
				// Signed again on each attempt, so a retry carries a new nonce and timestamp. The
				// signed URL is the one after the APIBaseURL change, without the query.
				request.Headers[HttpRequestHeader.Authorization] = BuildAuthorization(settings, method, url, args);
				if (method != "GET") {
					// Non-GET parameters go in the form body, encoded as for the query string.
					byte[] body = Encoding.UTF8.GetBytes(query);
					request.ContentType = "application/x-www-form-urlencoded";
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
				}
				try {
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
						cxnLifeCycle.SetResponse(ReadBody(response));
					return;
				} catch (WebException e) {
					HttpWebResponse response = e.Response as HttpWebResponse;
					// A failure with no HTTP reply, such as a timeout or a failed name lookup,
					// goes up unchanged.
					if (response == null)
						throw;
					string text = ReadBody(response);
					long wait = 0;
					if ((int)response.StatusCode == 429) {
						// The header gives the reset in Unix seconds. If it is missing, it reads
						// as 0, so the wait is 0 and a retry follows at once when any delay is
						// allowed.
						long reset = TextHelper.ToLong(response.Headers["x-rate-limit-reset"], 0L);
						wait = Math.Max(0, reset - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
						// With the reset 40 seconds away and MaxRateLimitDelay 60, the call sleeps
						// 40.1 seconds and sends again. With the reset 90 seconds away, it throws.
						if (wait <= maxDelay && maxDelay > 0) {
							// The extra 100 ms lets the retry land after the reset second.
							System.Threading.Thread.Sleep((int)(wait * 1000) + 100);
							continue;
						}
					}
					throw new OperationException(DescribeReply((int)response.StatusCode, text, wait));
				}
			}
		}

		private static string DescribeReply(int status, string text, long wait) {
			string message = null;
			try {
				// A body that is not JSON, or has no errors array, falls back to the raw text. A
				// 401 with {"errors":[{"message":"X"}]} gives "HTTP 401: X".
				JToken errors = JToken.Parse(text)["errors"];
				if (errors != null && errors.HasValues)
					message = (string)errors[0]["message"];
			} catch (Exception) {
			}
			message = "HTTP " + status + ": " + (message ?? text);
			if (status == 429)
				message += " The limit resets in " + wait + " seconds.";
			return message;
		}

		private static string ReadBody(HttpWebResponse response) {
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Null is encoded as empty text.
		/// </summary>
		internal static string Escape(string value) { return Uri.EscapeDataString(value ?? ""); }

		private static string EncodeParameters(ColumnAttributes args) {
			StringBuilder sb = new StringBuilder();
			// Parameters keep the order they were added.
			foreach (KeyValuePair<string, string> pair in args) {
				if (sb.Length > 0)
					sb.Append('&');
				sb.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value));
			}
			return sb.ToString();
		}

		/// <summary>The OAuth 1.0a header: the request parameters and oauth_* values, sorted, signed with HMAC-SHA1.</summary>
		private static string BuildAuthorization(ConnectionSettings settings, string method, string url, ColumnAttributes args) {
			// Ordinal order, so the header lists the oauth values the same way each time.
			SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal);
			oauth["oauth_consumer_key"] = settings.Get("OAuthClientId") ?? "";
			oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
			oauth["oauth_signature_method"] = "HMAC-SHA1";
			oauth["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			oauth["oauth_token"] = settings.Get("OAuthAccessToken") ?? "";
			oauth["oauth_version"] = "1.0";
			// Request and oauth pairs are escaped first, then sorted together as whole
			// "name=value" strings.
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in oauth)
				pairs.Add(Escape(pair.Key) + "=" + Escape(pair.Value));
			foreach (KeyValuePair<string, string> pair in args)
				pairs.Add(Escape(pair.Key) + "=" + Escape(pair.Value));
			pairs.Sort(StringComparer.Ordinal);
			// The signature base is the method, the escaped URL and the escaped parameter string,
			// joined by &.
			string baseString = method + "&" + Escape(url) + "&" + Escape(string.Join("&", pairs.ToArray()));
			// The key is client secret & token secret. A missing secret counts as empty, and the &
			// stays in place.
			string key = Escape(settings.Get("OAuthClientSecret")) + "&" + Escape(settings.Get("OAuthAccessTokenSecret"));
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
				oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
			// Only the oauth values and the signature go in the header; request parameters travel
			// in the query or body.
			StringBuilder header = new StringBuilder("OAuth ");
			bool first = true;
			foreach (KeyValuePair<string, string> pair in oauth) {
				if (!first)
					header.Append(", ");
				header.Append(Escape(pair.Key)).Append("=\"").Append(Escape(pair.Value)).Append('"');
				first = false;
			}
			return header.ToString();
		}
	}

	/// <summary>
	/// Base of the Twitter REST operations: the shared schema texts, the request and the turning
	/// of a JSON reply into rows.
	/// </summary>
	internal abstract class ApiOperation
	{
		protected internal OperationContext context;
		protected internal HttpTransport transport = new HttpTransport();

		public static readonly string AuthInputs =
			"<input name='oauthaccesstoken' desc='The OAuth access token.' />" +
			"<input name='oauthaccesstokensecret' desc='The OAuth access token secret.' />";

		public static readonly string CommonInputs =
			"<input name='maxresults' desc='The maximum number of results to return.' />";

		public static readonly string SearchMetadataOutputs =
			"<output name='search_metadata_max_id' desc='The highest id of the search results.' />" +
			"<output name='search_metadata_since_id' desc='The lowest id of the search results.' />" +
			"<output name='search_metadata_query' desc='The query that was searched.' />";

		/// <summary>
		/// Every status output set also declares nextpage, whatever the prefix.
		/// </summary>
		public static string StatusOutputs(string prefix) {
			return "<output name='" + prefix + "id' desc='The id of the tweet.' />" +
				"<output name='" + prefix + "created_at' desc='When the tweet was made.' />" +
				"<output name='" + prefix + "full_text' desc='The text of the tweet.' />" +
				"<output name='" + prefix + "retweet_count' desc='The number of retweets.' />" +
				"<output name='" + prefix + "favorite_count' desc='The number of favorites.' />" +
				"<output name='nextpage' desc='The token of the next page.' />";
		}

		public static string EntityOutputs(string prefix) {
			return "<output name='" + prefix + "entities_hashtags' desc='The hashtags of the tweet.' />" +
				"<output name='" + prefix + "entities_urls' desc='The URLs of the tweet.' />" +
				"<output name='" + prefix + "entities_user_mentions' desc='The users mentioned in the tweet.' />";
		}

		public static string UserOutputs(string prefix) {
			return "<output name='" + prefix + "id' desc='The id of the user.' />" +
				"<output name='" + prefix + "name' desc='The name of the user.' />" +
				"<output name='" + prefix + "screen_name' desc='The screen name of the user.' />" +
				"<output name='" + prefix + "location' desc='The location of the user.' />";
		}

		public static string ListOutputs(string prefix) {
			return "<output name='" + prefix + "id' desc='The id of the list.' />" +
				"<output name='" + prefix + "name' desc='The name of the list.' />" +
				"<output name='" + prefix + "full_name' desc='The full name of the list.' />" +
				"<output name='" + prefix + "member_count' desc='The number of members.' />" +
				"<output name='" + prefix + "subscriber_count' desc='The number of subscribers.' />";
		}

		/// <summary>The access keys come from the connection; inputs of the same name override them.</summary>
		protected internal void addAuthParameters() {
			ConnectionSettings settings = context.GetConnectionSettings();
			// Inputs override the connection's values in the settings object itself, not a copy,
			// so anything else holding that object sees them too.
			foreach (string name in new[] { "OAuthAccessToken", "OAuthAccessTokenSecret" }) {
				string value = context.GetInput(name);
				if (!TextHelper.IsEmpty(value))
					settings[name] = value;
			}
			// Only the client id and access token are checked; empty secrets still sign, with
			// empty key parts.
			if (TextHelper.IsEmpty(settings.Get("OAuthClientId")) || TextHelper.IsEmpty(settings.Get("OAuthAccessToken")))
				throw new OperationException("OAuthClientId and OAuthAccessToken are required to sign the request.");
		}

		protected internal void checkMandatory(string name) {
			if (TextHelper.IsEmpty(context.GetInput(name)))
				throw new OperationException("The input '" + name + "' is required.");
		}

		protected internal void makeRequest(ConnectionLifeCycle cxnLifeCycle, string method, string url, ColumnAttributes args) {
			transport.Send(cxnLifeCycle, method, url, args, context);
		}

		protected internal void buildOutput(string response, string path) {
			buildOutput(response, path, null);
		}

		/// <summary>
		/// Each element of the array at path (or the object there) becomes one row; nested objects
		/// give name_member columns, arrays stay as their JSON text.
		/// </summary>
		protected internal void buildOutput(string response, string path, IPagedOperation paged) {
			JsonReader reader = new JsonReader();
			try {
				reader.Load(response);
				JToken node = reader.Find(path);
				// A missing or null path gives no rows, and a paged operation's HandleResponse is
				// not called.
				if (node == null || node.Type == JTokenType.Null)
					return;
				// A single object counts as a one-element list, so it gives one row.
				IEnumerable<JToken> items = node is JArray ? (IEnumerable<JToken>)node : new[] { node };
				foreach (JToken item in items) {
					Flatten("", item);
					if (paged != null)
						paged.SetNextPage(context);
					else
						context.PushRow();
				}
				if (paged != null)
					paged.HandleResponse(context.GetRows());
			} finally {
				// Released even when the response is not valid JSON.
				reader.Dispose();
			}
		}

		private void Flatten(string prefix, JToken token) {
			// Nested members join with _, so {"user":{"id":5}} gives user_id = 5.
			if (token is JObject) {
				foreach (JProperty property in ((JObject)token).Properties())
					Flatten(prefix + property.Name + "_", property.Value);
				return;
			}
			string name = prefix.TrimEnd('_');
			// Nulls are skipped. A bare value has no member name and gives no column, so an array
			// of plain values gives empty rows.
			if (token.Type == JTokenType.Null || name.Length == 0)
				return;
			// Arrays are kept as compact JSON text, such as [1,2]. Booleans are written as "true"
			// or "false".
			if (token is JArray)
				context.SetOutput(name, token.ToString(Newtonsoft.Json.Formatting.None));
			else if (token.Type == JTokenType.Boolean)
				context.SetOutput(name, (bool)token ? "true" : "false");
			else
				context.SetOutput(name, (string)token);
		}

		protected internal string readJsonValue(string path, JsonReader reader) {
			JToken node = reader.Find(path);
			if (node == null || node.Type == JTokenType.Null)
				return "null";
			return node is JValue ? (string)node : node.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
