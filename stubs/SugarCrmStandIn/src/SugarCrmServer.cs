// Stand-in for a SugarCRM 7+ server (which cannot be had here): a small HTTP server on 127.0.0.1
// serving the REST v10 calls the SugarCRM operations make. It issues OAuth2 password-grant tokens
// (client id "sugar") to the users it was given, checks the "oauth-token" header, describes the
// modules it was given (GET /metadata) and keeps their records in memory: list with paging and
// order (GET {module}), filter (POST {module}/filter), read, create, update and delete by id.
// It holds no records but those it is given or that are created through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SugarCrmStandIn
{
    public class SugarCrmServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, JObject> _fields = new Dictionary<string, JObject>();
        private readonly Dictionary<string, List<JObject>> _records = new Dictionary<string, List<JObject>>();
        private Thread _thread;
        private int _tokensIssued;

        public SugarCrmServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
        }

        /// <summary>The base URL, to set as the connection's Url.</summary>
        public string Url { get; private set; }

        /// <summary>How many tokens the server has issued.</summary>
        public int TokensIssued
        {
            get { lock (_lock) { return _tokensIssued; } }
        }

        public void AddUser(string user, string password)
        {
            lock (_lock) { _users[user] = password; }
        }

        /// <summary>Adds a module with its field definitions ({"name": {"name": "name", "type": "varchar", ...}, ...}).</summary>
        public void AddModule(string module, JObject fields)
        {
            lock (_lock)
            {
                _fields[module] = fields;
                _records[module] = new List<JObject>();
            }
        }

        /// <summary>Stores a record as given (with a new id when it has none) and returns its id.</summary>
        public string AddRecord(string module, JObject record)
        {
            lock (_lock) { return Create(module, record)["id"].ToString(); }
        }

        /// <summary>The stored record, or null.</summary>
        public JObject GetRecord(string module, string id)
        {
            lock (_lock) { return Find(module, id); }
        }

        /// <summary>Makes every issued token invalid, as when they expire.</summary>
        public void ExpireTokens()
        {
            lock (_lock) { _tokens.Clear(); }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                JToken reply;
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    lock (_lock)
                    {
                        reply = Handle(context.Request, body, ref status);
                    }
                }
                catch (Exception e)
                {
                    status = 500;
                    reply = Error("fatal_error", e.Message);
                }
                byte[] data = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                try
                {
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private JToken Handle(HttpListenerRequest request, string body, ref int status)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (path.Length < 3 || path[0] != "rest" || path[1] != "v10")
            {
                status = 404;
                return Error("not_found", "Not a REST v10 call.");
            }
            string method = request.HttpMethod;
            if (path.Length == 4 && path[2] == "oauth2" && path[3] == "token" && method == "POST")
            {
                return Token(JObject.Parse(body), ref status);
            }
            if (request.Headers["oauth-token"] == null || !_tokens.Contains(request.Headers["oauth-token"]))
            {
                status = 401;
                return Error("invalid_grant", "The access token provided is invalid.");
            }
            if (path.Length == 3 && path[2] == "metadata" && method == "GET")
            {
                return Metadata();
            }
            string module = path[2];
            if (!_fields.ContainsKey(module))
            {
                status = 404;
                return Error("not_found", "Could not find module: " + module);
            }
            if (path.Length == 3 && method == "GET")
            {
                return List(module, null, request.QueryString["offset"], request.QueryString["max_num"], request.QueryString["order_by"], request.QueryString["fields"]);
            }
            if (path.Length == 4 && path[3] == "filter" && method == "POST")
            {
                JObject query = JObject.Parse(body);
                return List(module, query["filter"] as JArray, (string)query["offset"], (string)query["max_num"], (string)query["order_by"], (string)query["fields"]);
            }
            if (path.Length == 3 && method == "POST")
            {
                return Create(module, JObject.Parse(body));
            }
            if (path.Length != 4)
            {
                status = 404;
                return Error("not_found", "Unknown call.");
            }
            JObject record = Find(module, path[3]);
            if (record == null)
            {
                status = 404;
                return Error("not_found", "Could not find record: " + path[3] + " in module: " + module);
            }
            switch (method)
            {
                case "GET":
                    return record;
                case "PUT":
                    foreach (JProperty value in JObject.Parse(body).Properties())
                    {
                        if (value.Name != "id" && _fields[module][value.Name] != null)
                        {
                            record[value.Name] = value.Value;
                        }
                    }
                    record["date_modified"] = Now();
                    return record;
                case "DELETE":
                    _records[module].Remove(record);
                    return new JObject(new JProperty("id", path[3]));
                default:
                    status = 405;
                    return Error("not_allowed", "Method not allowed.");
            }
        }

        private JToken Token(JObject grant, ref int status)
        {
            string user = (string)grant["username"];
            string password;
            // Only the password grant is taken, so the refresh_token handed out is never accepted
            // back; SugarCRM also takes grant_type refresh_token.
            if ((string)grant["grant_type"] != "password" || (string)grant["client_id"] != "sugar"
                || user == null || !_users.TryGetValue(user, out password) || password != (string)grant["password"])
            {
                status = 401;
                return Error("need_login", "You must specify a valid username and password.");
            }
            string token = Guid.NewGuid().ToString();
            _tokens.Add(token);
            _tokensIssued++;
            // Tokens stay valid until ExpireTokens is called, whatever expires_in says; SugarCRM
            // drops them once that many seconds have passed.
            return new JObject(new JProperty("access_token", token), new JProperty("expires_in", 3600),
                new JProperty("token_type", "bearer"), new JProperty("scope", null), new JProperty("refresh_token", Guid.NewGuid().ToString()));
        }

        private JToken Metadata()
        {
            // _hash here is only the module count, where SugarCRM sends a hash of the metadata, so
            // it changes only when a module is added.
            JObject list = new JObject(new JProperty("_hash", _fields.Count.ToString(CultureInfo.InvariantCulture)));
            JObject modules = new JObject();
            foreach (KeyValuePair<string, JObject> module in _fields)
            {
                list[module.Key] = module.Key;
                modules[module.Key] = new JObject(new JProperty("fields", module.Value));
            }
            return new JObject(new JProperty("full_module_list", list), new JProperty("modules", modules));
        }

        private JToken List(string module, JArray filter, string offsetText, string maxText, string orderBy, string fields)
        {
            IEnumerable<JObject> records = _records[module].Where(r => filter == null || filter.All(f => Matches(r, (JObject)f)));
            if (!string.IsNullOrEmpty(orderBy))
            {
                IOrderedEnumerable<JObject> ordered = null;
                foreach (string part in orderBy.Split(','))
                {
                    string[] spec = part.Split(':');
                    string field = spec[0].Trim();
                    bool descending = spec.Length > 1 && spec[1].Trim().Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    Func<JObject, JToken> key = r => r[field];
                    ordered = ordered == null
                        ? (descending ? records.OrderByDescending(key, Comparer) : records.OrderBy(key, Comparer))
                        : (descending ? ordered.ThenByDescending(key, Comparer) : ordered.ThenBy(key, Comparer));
                }
                records = ordered;
            }
            List<JObject> all = records.ToList();
            int offset = string.IsNullOrEmpty(offsetText) ? 0 : int.Parse(offsetText, CultureInfo.InvariantCulture);
            int max = string.IsNullOrEmpty(maxText) ? 20 : int.Parse(maxText, CultureInfo.InvariantCulture);
            List<JObject> page = all.Skip(offset).Take(max).ToList();
            string[] names = string.IsNullOrEmpty(fields) ? null : fields.Split(',').Select(n => n.Trim()).Concat(new[] { "id" }).ToArray();
            JArray result = new JArray(page.Select(r => names == null ? r : new JObject(r.Properties().Where(p => names.Contains(p.Name)))));
            int next = offset + page.Count < all.Count ? offset + page.Count : -1;
            return new JObject(new JProperty("next_offset", next), new JProperty("records", result));
        }

        private JObject Create(string module, JObject given)
        {
            JObject record = new JObject();
            foreach (JProperty value in given.Properties())
            {
                if (_fields[module][value.Name] != null)
                {
                    record[value.Name] = value.Value;
                }
            }
            if (record["id"] == null || (string)record["id"] == "")
            {
                record["id"] = Guid.NewGuid().ToString();
            }
            record["date_entered"] = record["date_modified"] = Now();
            _records[module].Add(record);
            return record;
        }

        private JObject Find(string module, string id)
        {
            List<JObject> records;
            return _records.TryGetValue(module, out records) ? records.FirstOrDefault(r => (string)r["id"] == id) : null;
        }

        // One filter object: "$and"/"$or" over lists of filters, or field: {"$op": operand} (a plain value is $equals).
        private static bool Matches(JObject record, JObject filter)
        {
            foreach (JProperty item in filter.Properties())
            {
                bool match;
                if (item.Name == "$and")
                {
                    match = item.Value.All(f => Matches(record, (JObject)f));
                }
                else if (item.Name == "$or")
                {
                    match = item.Value.Any(f => Matches(record, (JObject)f));
                }
                else
                {
                    JObject test = item.Value as JObject ?? new JObject(new JProperty("$equals", item.Value));
                    match = test.Properties().All(t => Compare(record[item.Name], t.Name, t.Value));
                }
                if (!match)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Compare(JToken field, string op, JToken operand)
        {
            string value = field == null || field.Type == JTokenType.Null ? null : Text(field);
            string other = operand.Type == JTokenType.Array ? null : Text(operand);
            switch (op)
            {
                case "$equals": return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
                case "$not_equals": return !string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
                case "$starts": return value != null && value.StartsWith(other, StringComparison.OrdinalIgnoreCase);
                case "$ends": return value != null && value.EndsWith(other, StringComparison.OrdinalIgnoreCase);
                case "$contains": return value != null && value.IndexOf(other, StringComparison.OrdinalIgnoreCase) >= 0;
                case "$in": return operand.Any(o => string.Equals(value, Text(o), StringComparison.OrdinalIgnoreCase));
                case "$not_in": return !operand.Any(o => string.Equals(value, Text(o), StringComparison.OrdinalIgnoreCase));
                case "$is_null": return string.IsNullOrEmpty(value);
                case "$not_null": return !string.IsNullOrEmpty(value);
                case "$gt": return value != null && Comparer.Compare(field, operand) > 0;
                case "$gte": return value != null && Comparer.Compare(field, operand) >= 0;
                case "$lt": return value != null && Comparer.Compare(field, operand) < 0;
                case "$lte": return value != null && Comparer.Compare(field, operand) <= 0;
                default: throw new InvalidOperationException("Unknown filter operator " + op);
            }
        }

        private static string Text(JToken token)
        {
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        private static string Now()
        {
            return DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        private static JObject Error(string error, string message)
        {
            return new JObject(new JProperty("error", error), new JProperty("error_message", message));
        }

        // Orders values as numbers when both are numbers, else as text ignoring case; missing values first.
        private static readonly IComparer<JToken> Comparer = Comparer<JToken>.Create((a, b) =>
        {
            bool aNull = a == null || a.Type == JTokenType.Null, bNull = b == null || b.Type == JTokenType.Null;
            if (aNull || bNull)
            {
                return aNull == bNull ? 0 : (aNull ? -1 : 1);
            }
            decimal x, y;
            if (decimal.TryParse(Text(a), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(Text(b), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return x.CompareTo(y);
            }
            return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
        });
    }
}
