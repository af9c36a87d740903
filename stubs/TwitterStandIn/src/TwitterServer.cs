// Stand-in for the Twitter REST 1.1 API (which cannot be had here): a small HTTP server on 127.0.0.1
// serving the calls the Twitter operations make. It keeps the statuses and lists it is given (or that
// are made through it) in memory: home and mentions timelines, search, retweets of a status and of
// the user's own statuses, update (a new status by the signed-in user), retweet and destroy, list
// show/statuses/subscribers, and the rate-limit status. Every call needs an OAuth 1.0a Authorization
// header carrying a signature (its presence is checked, not its value). Each endpoint counts its calls
// in a window; past its limit it answers 429 with x-rate-limit-reset, as the service does.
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

namespace TwitterStandIn
{
    public class TwitterServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<JObject> _statuses = new List<JObject>();
        private readonly List<JObject> _lists = new List<JObject>();
        private readonly Dictionary<string, JObject> _users = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int[]> _limits = new Dictionary<string, int[]>();
        private readonly Dictionary<string, long> _windowReset = new Dictionary<string, long>();
        private readonly Dictionary<string, int> _used = new Dictionary<string, int>();
        private Thread _thread;
        private long _nextId = 1000;
        private int _requests;

        /// <param name="screenName">The authenticated user's screen name.</param>
        public TwitterServer(int port, string screenName)
        {
            Url = "http://127.0.0.1:" + port;
            ScreenName = screenName;
            _listener.Prefixes.Add(Url + "/");
            User(screenName);
        }

        /// <summary>The base URL, to set as the connection's APIBaseURL.</summary>
        public string Url { get; private set; }

        public string ScreenName { get; private set; }

        /// <summary>How many calls the server has answered (rejected ones included).</summary>
        public int Requests { get { lock (_lock) { return _requests; } } }

        /// <summary>Stores a status by the user (created now when createdAt is null) and returns it.</summary>
        public JObject AddStatus(long id, string screenName, string text, DateTime? createdAt = null)
        {
            lock (_lock)
            {
                JObject status = NewStatus(id, screenName, text, createdAt ?? DateTime.UtcNow);
                _statuses.Add(status);
                _nextId = Math.Max(_nextId, id + 1);
                return status;
            }
        }

        /// <summary>Stores a list owned by owner whose statuses are those of the members.</summary>
        public void AddList(long id, string slug, string owner, string[] members, string[] subscribers)
        {
            lock (_lock)
            {
                JObject list = new JObject
                {
                    ["id"] = id, ["id_str"] = id.ToString(), ["name"] = slug, ["slug"] = slug,
                    ["full_name"] = "@" + owner + "/" + slug, ["description"] = "", ["mode"] = "public",
                    ["member_count"] = members.Length, ["subscriber_count"] = subscribers.Length,
                    ["created_at"] = Format(DateTime.UtcNow), ["following"] = false, ["user"] = User(owner),
                    ["members"] = new JArray(members), ["subscribers"] = new JArray(subscribers.Select(s => (object)User(s)).ToArray())
                };
                _lists.Add(list);
            }
        }

        /// <summary>Calls allowed on the endpoint (e.g. "/statuses/home_timeline") per window of seconds.</summary>
        public void SetLimit(string endpoint, int limit, int windowSeconds)
        {
            lock (_lock)
            {
                _limits[endpoint] = new[] { limit, windowSeconds };
                _used.Remove(endpoint);
                _windowReset.Remove(endpoint);
            }
        }

        public JObject GetStatus(long id)
        {
            lock (_lock) { return _statuses.FirstOrDefault(s => (long)s["id"] == id); }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            JToken body;
            var headers = new Dictionary<string, string>();
            try
            {
                lock (_lock)
                {
                    _requests++;
                    body = Route(context.Request, headers, ref status);
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Error(131, e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            foreach (var header in headers)
                context.Response.Headers[header.Key] = header.Value;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Route(HttpListenerRequest request, Dictionary<string, string> headers, ref int status)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("OAuth ") || new[] { "oauth_consumer_key=", "oauth_token=", "oauth_nonce=", "oauth_timestamp=", "oauth_signature=" }.Any(p => !authorization.Contains(p)))
            {
                status = 401;
                return Error(32, "Could not authenticate you.");
            }
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.QueryString.AllKeys.Where(k => k != null))
                args[key] = request.QueryString[key];
            if (request.HttpMethod == "POST")
            {
                string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = pair.Split(new[] { '=' }, 2);
                    args[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
                }
            }
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith("/1.1/") || !path.EndsWith(".json"))
            {
                status = 404;
                return Error(34, "Sorry, that page does not exist.");
            }
            path = path.Substring(4, path.Length - 9);
            string endpoint = path;
            string id = null;
            foreach (string prefix in new[] { "/statuses/retweets/", "/statuses/retweet/", "/statuses/destroy/" })
                if (path.StartsWith(prefix))
                {
                    id = path.Substring(prefix.Length);
                    endpoint = prefix + ":id";
                }
            if (!CountCall(endpoint, headers))
            {
                status = 429;
                return Error(88, "Rate limit exceeded");
            }
            switch (endpoint)
            {
                case "/statuses/home_timeline":
                    // Every stored status is on the home timeline here; the service shows only
                    // those of the user and of the accounts the user follows.
                    return Page(_statuses, args);
                case "/statuses/mentions_timeline":
                    return Page(_statuses.Where(s => ((string)s["full_text"]).IndexOf("@" + ScreenName, StringComparison.OrdinalIgnoreCase) >= 0), args);
                case "/statuses/retweets_of_me":
                    return Page(_statuses.Where(s => Mine(s) && (int)s["retweet_count"] > 0), args);
                case "/statuses/retweets/:id":
                    return Page(_statuses.Where(s => s["retweeted_status"] != null && (string)s["retweeted_status"]["id_str"] == id), args);
                case "/search/tweets":
                    {
                        string q = Arg(args, "q") ?? "";
                        // q must hold each space-separated word somewhere in the text; search
                        // operators that the service parses, such as OR or from:, are matched here
                        // as plain words.
                        JArray found = Page(_statuses.Where(s => q.Split(' ').All(w => ((string)s["full_text"]).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)), args);
                        return new JObject { ["statuses"] = found, ["search_metadata"] = new JObject { ["query"] = q, ["count"] = found.Count } };
                    }
                case "/statuses/update":
                    {
                        string text = Arg(args, "status");
                        if (text == null) { status = 400; return Error(170, "Missing required parameter: status."); }
                        JObject update = NewStatus(_nextId++, ScreenName, text, DateTime.UtcNow);
                        _statuses.Add(update);
                        return update;
                    }
                case "/statuses/retweet/:id":
                    {
                        JObject original = Find(id);
                        if (original == null) { status = 404; return Error(144, "No status found with that ID."); }
                        if ((bool)original["retweeted"]) { status = 403; return Error(327, "You have already retweeted this Tweet."); }
                        original["retweeted"] = true;
                        original["retweet_count"] = (int)original["retweet_count"] + 1;
                        JObject retweet = NewStatus(_nextId++, ScreenName, "RT @" + original["user"]["screen_name"] + ": " + original["full_text"], DateTime.UtcNow);
                        retweet["retweeted_status"] = original.DeepClone();
                        _statuses.Add(retweet);
                        return retweet;
                    }
                case "/statuses/destroy/:id":
                    {
                        JObject found = Find(id);
                        if (found == null) { status = 404; return Error(144, "No status found with that ID."); }
                        if (!Mine(found)) { status = 403; return Error(183, "You may not delete another user's status."); }
                        _statuses.Remove(found);
                        return found;
                    }
                case "/lists/show":
                    {
                        JObject list = FindList(args);
                        if (list == null) { status = 404; return Error(34, "Sorry, that page does not exist."); }
                        return Public(list);
                    }
                case "/lists/statuses":
                    {
                        JObject list = FindList(args);
                        if (list == null) { status = 404; return Error(34, "Sorry, that page does not exist."); }
                        var members = list["members"].Select(m => (string)m).ToList();
                        return Page(_statuses.Where(s => members.Contains((string)s["user"]["screen_name"], StringComparer.OrdinalIgnoreCase)), args);
                    }
                case "/lists/subscribers":
                    {
                        JObject list = FindList(args);
                        if (list == null) { status = 404; return Error(34, "Sorry, that page does not exist."); }
                        // All subscribers come in one page with cursor 0; the service pages them,
                        // 20 users at a time unless count says otherwise.
                        return new JObject { ["users"] = list["subscribers"].DeepClone(), ["next_cursor"] = 0, ["previous_cursor"] = 0 };
                    }
                case "/application/rate_limit_status":
                    return RateLimits(Arg(args, "resources"));
            }
            status = 404;
            return Error(34, "Sorry, that page does not exist.");
        }

        /// <summary>Counts a call on the endpoint; false once its limit is used up in the window.</summary>
        private bool CountCall(string endpoint, Dictionary<string, string> headers)
        {
            int[] limit;
            if (!_limits.TryGetValue(endpoint, out limit))
                limit = new[] { 180, 900 };
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long reset;
            if (!_windowReset.TryGetValue(endpoint, out reset) || reset <= now)
            {
                _windowReset[endpoint] = reset = now + limit[1];
                _used[endpoint] = 0;
            }
            int used = _used[endpoint];
            headers["x-rate-limit-limit"] = limit[0].ToString();
            headers["x-rate-limit-reset"] = reset.ToString();
            headers["x-rate-limit-remaining"] = Math.Max(0, limit[0] - used - 1).ToString();
            if (used >= limit[0])
                return false;
            _used[endpoint] = used + 1;
            return true;
        }

        private JObject RateLimits(string resources)
        {
            var endpoints = new[] { "/statuses/home_timeline", "/statuses/mentions_timeline", "/statuses/retweets_of_me", "/statuses/retweets/:id",
                "/search/tweets", "/lists/show", "/lists/statuses", "/lists/subscribers", "/application/rate_limit_status" };
            string[] wanted = string.IsNullOrEmpty(resources) ? null : resources.Split(',');
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JObject groups = new JObject();
            foreach (string endpoint in endpoints)
            {
                string group = endpoint.Split('/')[1];
                if (wanted != null && !wanted.Contains(group))
                    continue;
                int[] limit;
                if (!_limits.TryGetValue(endpoint, out limit))
                    limit = new[] { 180, 900 };
                long reset;
                int used = _windowReset.TryGetValue(endpoint, out reset) && reset > now ? _used[endpoint] : 0;
                if (!(reset > now))
                    reset = now + limit[1];
                if (groups[group] == null)
                    groups[group] = new JObject();
                groups[group][endpoint] = new JObject { ["limit"] = limit[0], ["remaining"] = Math.Max(0, limit[0] - used), ["reset"] = reset };
            }
            return new JObject { ["rate_limit_context"] = new JObject { ["access_token"] = "standin" }, ["resources"] = groups };
        }

        /// <summary>Newest first, since_id &lt; id &lt;= max_id, at most count.</summary>
        private static JArray Page(IEnumerable<JObject> statuses, Dictionary<string, string> args)
        {
            long since = long.Parse(Arg(args, "since_id") ?? "0", CultureInfo.InvariantCulture);
            long max = long.Parse(Arg(args, "max_id") ?? long.MaxValue.ToString(), CultureInfo.InvariantCulture);
            // count has no upper bound here; the service caps it, at 200 on the timelines.
            int count = int.Parse(Arg(args, "count") ?? "20", CultureInfo.InvariantCulture);
            return new JArray(statuses.Where(s => (long)s["id"] > since && (long)s["id"] <= max)
                .OrderByDescending(s => (long)s["id"]).Take(count).Select(s => s.DeepClone()).ToArray());
        }

        private JObject FindList(Dictionary<string, string> args)
        {
            string id = Arg(args, "list_id");
            if (id != null)
                return _lists.FirstOrDefault(l => (string)l["id_str"] == id);
            string slug = Arg(args, "slug");
            string owner = Arg(args, "owner_screen_name");
            return _lists.FirstOrDefault(l => (string)l["slug"] == slug && (owner == null || string.Equals((string)l["user"]["screen_name"], owner, StringComparison.OrdinalIgnoreCase)));
        }

        private static JObject Public(JObject list)
        {
            JObject copy = (JObject)list.DeepClone();
            copy.Remove("members");
            copy.Remove("subscribers");
            return copy;
        }

        private JObject Find(string id)
        {
            return _statuses.FirstOrDefault(s => (string)s["id_str"] == id);
        }

        private bool Mine(JObject status)
        {
            return string.Equals((string)status["user"]["screen_name"], ScreenName, StringComparison.OrdinalIgnoreCase);
        }

        private JObject NewStatus(long id, string screenName, string text, DateTime createdAt)
        {
            // The text is always under full_text, as the service gives it only with
            // tweet_mode=extended, and entities hold only hashtags, without the user_mentions,
            // urls and symbols the service also sends.
            return new JObject
            {
                ["id"] = id, ["id_str"] = id.ToString(), ["created_at"] = Format(createdAt), ["full_text"] = text,
                ["lang"] = "en", ["source"] = "stand-in", ["truncated"] = false, ["favorited"] = false, ["favorite_count"] = 0,
                ["retweeted"] = false, ["retweet_count"] = 0, ["user"] = User(screenName),
                ["entities"] = new JObject { ["hashtags"] = new JArray(text.Split(' ').Where(w => w.StartsWith("#")).Select(w => new JObject { ["text"] = w.Substring(1) })) }
            };
        }

        private JObject User(string screenName)
        {
            JObject user;
            if (!_users.TryGetValue(screenName, out user))
            {
                long id = 100 + _users.Count;
                user = new JObject { ["id"] = id, ["id_str"] = id.ToString(), ["name"] = screenName, ["screen_name"] = screenName, ["location"] = "" };
                _users[screenName] = user;
            }
            return (JObject)user.DeepClone();
        }

        private static string Format(DateTime time)
        {
            return time.ToUniversalTime().ToString("ddd MMM dd HH:mm:ss +0000 yyyy", CultureInfo.InvariantCulture);
        }

        private static string Arg(Dictionary<string, string> args, string name)
        {
            string value;
            return args.TryGetValue(name, out value) && !string.IsNullOrEmpty(value) ? value : null;
        }

        private static JObject Error(int code, string message)
        {
            return new JObject { ["errors"] = new JArray(new JObject { ["code"] = code, ["message"] = message }) };
        }
    }
}
