// Stand-in for the Facebook Graph API (which cannot be had here): a small HTTP server on 127.0.0.1
// serving the calls the Facebook operations make, under /v{n}/. It keeps in memory the objects and
// edges it is given or that are created through it: read an object (GET /{id}, fields), list an
// edge with cursor paging (GET /{id}/{edge}?limit=&after=, paging.next), insights filtered by
// metric and period (GET /{id}/insights), create on an edge from form or multipart bodies
// (POST /{id}/{edge}, photo uploads), update (POST /{id}) and delete (DELETE /{id}). It checks the
// access token and, when given, appsecret_proof (HMAC-SHA256 of the token keyed with the app
// secret), and exchanges OAuth codes and short-lived tokens (/oauth/access_token) for the apps,
// codes and tokens it was given. Errors come back as Graph error replies ({"error":{...}}).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GraphApiStandIn
{
    public class GraphApiServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();      // token -> user id
        private readonly Dictionary<string, string> _apps = new Dictionary<string, string>();        // client id -> secret
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();       // code -> user id
        private readonly Dictionary<string, JObject> _objects = new Dictionary<string, JObject>();
        private readonly Dictionary<string, List<string>> _edges = new Dictionary<string, List<string>>();
        private readonly List<string> _requests = new List<string>();
        private Thread _thread;
        private int _created;

        public string BaseUrl { get; private set; }

        /// <summary>Listens on 127.0.0.1 at the port.</summary>
        public GraphApiServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Method and path with query of every request served.</summary>
        public List<string> Requests { get { lock (_lock) return new List<string>(_requests); } }

        public void AddToken(string token, string userId) { lock (_lock) _tokens[token] = userId; }

        public void AddApp(string clientId, string secret) { lock (_lock) _apps[clientId] = secret; }

        public void AddCode(string code, string userId) { lock (_lock) _codes[code] = userId; }

        /// <summary>Keeps an object (it must have an "id").</summary>
        public void Put(JObject obj) { lock (_lock) _objects[(string)obj["id"]] = obj; }

        /// <summary>Keeps an object and lists it last on an edge of a parent.</summary>
        public void AddToEdge(string parentId, string edge, JObject obj)
        {
            lock (_lock)
            {
                Put(obj);
                Edge(parentId, edge).Add((string)obj["id"]);
            }
        }

        public JObject Get(string id) { lock (_lock) return _objects.TryGetValue(id, out JObject obj) ? obj : null; }

        private List<string> Edge(string parentId, string edge)
        {
            string key = parentId + "/" + edge;
            if (!_edges.TryGetValue(key, out List<string> list))
            {
                _edges[key] = list = new List<string>();
            }
            return list;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Reply(context, 500, Error(ex.Message, "GraphMethodException", 1)); }
            }
        }

        private static JObject Error(string message, string type, int code)
        {
            return new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = type, ["code"] = code } };
        }

        private static void Reply(HttpListenerContext context, int status, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            lock (_lock) _requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
            NameValueCollection args = HttpUtility.ParseQueryString(request.Url.Query);
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            Dictionary<string, string> files = new Dictionary<string, string>();
            string contentType = request.ContentType ?? "";
            Match boundary = Regex.Match(contentType, "boundary=([^;\\s]+)");
            if (contentType.StartsWith("multipart/form-data") && boundary.Success)
            {
                ReadMultipart(Encoding.GetEncoding("ISO-8859-1").GetString(body), boundary.Groups[1].Value, args, files);
            }
            else if (body.Length > 0)
            {
                string text = Encoding.UTF8.GetString(body).Trim();
                if (text.StartsWith("{"))
                {
                    foreach (KeyValuePair<string, JToken> p in JObject.Parse(text)) args[p.Key] = p.Value.ToString();
                }
                else
                {
                    args.Add(HttpUtility.ParseQueryString(text));
                }
            }
            // Path segments after the version, empty segments dropped (//id is /id).
            List<string> path = request.Url.AbsolutePath.Split('/').Where(s => s.Length > 0).Select(Uri.UnescapeDataString).ToList();
            if (path.Count > 0 && Regex.IsMatch(path[0], "^v\\d+(\\.\\d+)?$")) path.RemoveAt(0);

            lock (_lock)
            {
                if (path.Count == 2 && path[0] == "oauth" && path[1] == "access_token")
                {
                    Token(context, args);
                    return;
                }
                string token = args["access_token"];
                // A missing token gets the same code 190 as a bad one here, while Graph answers a
                // missing token with code 104.
                if (token == null || !_tokens.TryGetValue(token.Split(',')[0], out string userId))
                {
                    Reply(context, 400, Error("Invalid OAuth access token.", "OAuthException", 190));
                    return;
                }
                token = token.Split(',')[0];
                string proof = args["appsecret_proof"];
                // The proof is accepted if it matches any known app's secret, while Graph checks
                // it against the app the token belongs to.
                if (proof != null && !_apps.Values.Any(secret => Hex(new HMACSHA256(Encoding.UTF8.GetBytes(secret)).ComputeHash(Encoding.UTF8.GetBytes(token))) == proof.Split(',')[0]))
                {
                    Reply(context, 400, Error("Invalid appsecret_proof provided in the API argument", "GraphMethodException", 100));
                    return;
                }
                if (path.Count == 0)
                {
                    Reply(context, 400, Error("Unsupported request.", "GraphMethodException", 100));
                    return;
                }
                string id = path[0] == "me" ? userId : path[0];
                if (!_objects.ContainsKey(id))
                {
                    Reply(context, 400, Error("Unsupported " + request.HttpMethod.ToLower() + " request. Object with ID '" + id + "' does not exist, cannot be loaded due to missing permissions, or does not support this operation.", "GraphMethodException", 100));
                    return;
                }
                string method = request.HttpMethod;
                if (path.Count == 1 && method == "GET") Reply(context, 200, Fields(_objects[id], args["fields"]));
                else if (path.Count == 1 && method == "POST") Update(context, id, args);
                else if (path.Count == 1 && method == "DELETE") Delete(context, id);
                else if (path.Count == 2 && method == "GET") List(context, request, id, path[1], args);
                else if (path.Count == 2 && method == "POST") Create(context, id, path[1], args, files);
                else Reply(context, 400, Error("Unsupported request.", "GraphMethodException", 100));
            }
        }

        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        private static void ReadMultipart(string body, string boundary, NameValueCollection args, Dictionary<string, string> files)
        {
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                string head = part.Substring(0, split);
                string content = part.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                Match name = Regex.Match(head, "name=\"([^\"]*)\"");
                Match file = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (!name.Success) continue;
                if (file.Success) files[name.Groups[1].Value] = content;
                else args[name.Groups[1].Value] = content;
            }
        }

        private static JObject Fields(JObject obj, string fields)
        {
            if (string.IsNullOrEmpty(fields)) return obj;
            JObject result = new JObject { ["id"] = obj["id"] };
            foreach (string field in fields.Split(','))
            {
                // Unknown field names are dropped silently here, while Graph answers them with an
                // error (code 100).
                if (obj[field] != null) result[field] = obj[field];
            }
            return result;
        }

        private void Token(HttpListenerContext context, NameValueCollection args)
        {
            string clientId = args["client_id"];
            if (clientId == null || !_apps.TryGetValue(clientId, out string secret) || secret != args["client_secret"])
            {
                Reply(context, 400, Error("Error validating client secret.", "OAuthException", 1));
                return;
            }
            string userId;
            bool longLived = args["grant_type"] == "fb_exchange_token";
            if (longLived)
            {
                if (args["fb_exchange_token"] == null || !_tokens.TryGetValue(args["fb_exchange_token"], out userId))
                {
                    Reply(context, 400, Error("Invalid OAuth access token.", "OAuthException", 190));
                    return;
                }
            }
            else if (args["code"] == null || !_codes.TryGetValue(args["code"], out userId))
            {
                Reply(context, 400, Error("Invalid verification code format.", "OAuthException", 100));
                return;
            }
            else
            {
                _codes.Remove(args["code"]);
            }
            string token = (longLived ? "LL" : "SL") + Guid.NewGuid().ToString("N");
            _tokens[token] = userId;
            Reply(context, 200, new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = longLived ? 5183944 : 5400 });
        }

        private void List(HttpListenerContext context, HttpListenerRequest request, string id, string edge, NameValueCollection args)
        {
            List<string> ids = Edge(id, edge);
            IEnumerable<JObject> items = ids.Where(_objects.ContainsKey).Select(i => _objects[i]);
            if (edge == "insights")
            {
                string[] metrics = (args["metric"] ?? "").Split(',');
                items = items.Where(i => args["metric"] == null || metrics.Contains((string)i["name"]))
                             .Where(i => args["period"] == null || (string)i["period"] == args["period"]);
            }
            List<JObject> all = items.ToList();
            int limit = int.TryParse(args["limit"], out int l) && l > 0 ? l : 25;
            // The after cursor is a plain offset here. Graph's cursors are opaque strings, and
            // Graph also gives a before cursor.
            int start = int.TryParse(args["after"], out int a) ? a : 0;
            JArray data = new JArray(all.Skip(start).Take(limit).Select(i => Fields(i, args["fields"])));
            JObject reply = new JObject { ["data"] = data };
            if (start + limit < all.Count)
            {
                NameValueCollection next = HttpUtility.ParseQueryString(request.Url.Query);
                next["after"] = (start + limit).ToString();
                next.Remove("appsecret_proof");
                reply["paging"] = new JObject
                {
                    ["cursors"] = new JObject { ["after"] = (start + limit).ToString() },
                    ["next"] = BaseUrl.TrimEnd('/') + request.Url.AbsolutePath + "?" + next
                };
            }
            Reply(context, 200, reply);
        }

        private void Create(HttpListenerContext context, string parentId, string edge, NameValueCollection args, Dictionary<string, string> files)
        {
            string newId = NewId(parentId);
            JObject obj = new JObject { ["id"] = newId, ["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000") };
            foreach (string key in args.AllKeys.Where(k => !string.IsNullOrEmpty(k) && k != "access_token" && k != "appsecret_proof"))
            {
                obj[key] = args[key];
            }
            foreach (KeyValuePair<string, string> file in files)
            {
                obj["source_bytes"] = file.Value.Length;
            }
            AddToEdge(parentId, edge, obj);
            JObject reply = new JObject { ["id"] = newId };
            if (edge == "photos" || edge == "videos")
            {
                reply["post_id"] = NewId(parentId);
            }
            Reply(context, 200, reply);
        }

        /// <summary>A new id under the parent that no object holds.</summary>
        private string NewId(string parentId)
        {
            string id;
            do id = parentId + "_" + (++_created); while (_objects.ContainsKey(id));
            return id;
        }

        private void Update(HttpListenerContext context, string id, NameValueCollection args)
        {
            foreach (string key in args.AllKeys.Where(k => !string.IsNullOrEmpty(k) && k != "access_token" && k != "appsecret_proof"))
            {
                _objects[id][key] = args[key];
            }
            _objects[id]["updated_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000");
            Reply(context, 200, new JObject { ["success"] = true });
        }

        private void Delete(HttpListenerContext context, string id)
        {
            _objects.Remove(id);
            foreach (List<string> edge in _edges.Values) edge.Remove(id);
            Reply(context, 200, new JObject { ["success"] = true });
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
        }
    }
}
