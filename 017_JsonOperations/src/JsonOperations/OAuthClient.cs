using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace JsonOperations
{
	/// <summary>
	/// The OAuth settings of one request or token exchange: version, client id/secret, tokens,
	/// grant type, the token endpoint's reply. Called under plain names (HttpRequestHandler) and
	/// short ones (OAuthGetAccessTokenOperation).
	/// </summary>
	internal class OAuthClient
	{
		internal string Version;
		internal string ClientId;
		internal string ClientSecret;
		internal string AccessToken;
		internal string AccessTokenSecret;
		internal string RefreshToken;
		internal string AccessTokenUrl;
		internal string CallbackUrl;
		internal string Verifier;
		internal string GrantType;
		internal string User;
		internal string Password;
		internal string SignMethod = "HMAC-SHA1";
		internal string ContentType;
		internal string PostData;
		internal DataRow2 Inputs;
		internal ICommandContext Context;
		internal readonly List<string> Options = new List<string>();
		private ObjectDictionary extraParams = new ObjectDictionary();
		private readonly ObjectDictionary response = new ObjectDictionary();

		/// <summary>The client of a request's inputs (version, token, token_secret, client_id, client_secret, sign_method).</summary>
		public static OAuthClient FromContext(ICommandContext context)
		{
			DataRow2 inputs = context.GetInputs();
			OAuthClient client = new OAuthClient();
			client.Inputs = inputs;
			client.Version = inputs.PG("version");
			client.AccessToken = inputs.PG("token");
			client.AccessTokenSecret = inputs.PG("token_secret");
			client.ClientId = inputs.PG("client_id");
			client.ClientSecret = inputs.PG("client_secret");
			client.SignMethod = OperationUtils.DefaultIfEmpty(inputs.PG("sign_method"), "HMAC-SHA1");
			return client;
		}

		/// <summary>The client of a token request's inputs (OAuthVersion, OAuthClientId, OAuthAccessTokenUrl, GrantType, ...).</summary>
		public static OAuthClient oR(DataRow2 request)
		{
			OAuthClient client = new OAuthClient();
			client.Inputs = request;
			client.Version = request.PG("OAuthVersion");
			client.ClientId = request.PG("OAuthClientId");
			client.ClientSecret = request.PG("OAuthClientSecret");
			client.AccessToken = request.PG("OAuthAccessToken");
			client.AccessTokenSecret = request.PG("OAuthAccessTokenSecret");
			client.RefreshToken = request.PG("OAuthRefreshToken");
			client.AccessTokenUrl = request.PG("OAuthAccessTokenUrl");
			client.CallbackUrl = request.PG("CallbackUrl");
			client.Verifier = request.PG("Verifier");
			// An explicit GrantType wins. Otherwise the default is CODE or REFRESH, chosen from
			// whether RefreshToken was given.
			client.GrantType = OperationUtils.DefaultIfEmpty(request.PG("GrantType"), OperationUtils.Op(client.RefreshToken) ? "CODE" : "REFRESH");
			client.User = request.PG("User");
			client.Password = request.PG("Password");
			client.SignMethod = OperationUtils.DefaultIfEmpty(request.PG("SignMethod"), "HMAC-SHA1");
			client.PostData = request.PG("PostData");
			return client;
		}

		public void of(ICommandContext context) { Context = context; }
		public void SetContentType(string value) { ContentType = value; }
		public void SetPostData(string value) { PostData = value; }
		public ObjectDictionary sm() { return response; }
		/// <summary>
		/// Null is replaced with an empty dictionary, so S can always enumerate the extra
		/// parameters.
		/// </summary>
		public void uu(ObjectDictionary value) { extraParams = value ?? new ObjectDictionary(); }
		public ObjectDictionary GetParams() { return extraParams; }
		public string ss() { return GrantType; }
		public string sr() { return User; }
		public string XO() { return Password; }
		public void uv(string option) { Options.Add(option); }
		public string sO() { return AccessToken; }
		public string sP() { return AccessTokenSecret; }
	}

	/// <summary>
	/// OAuth 1.0 signing (HMAC-SHA1, PLAINTEXT) and the token exchanges of OAuth 1.0 and 2.0.
	/// </summary>
	internal static class OAuthFlow
	{
		/// <summary>RFC 3986 percent-encoding, as OAuth 1.0 signs it.</summary>
		public static string PercentEncode(string value)
		{
			StringBuilder encoded = new StringBuilder();
			// Each UTF-8 byte is emitted as is only when it is an unreserved ASCII character;
			// every other byte becomes %XX in upper-case hex. "a b" gives "a%20b" (never "+"), and
			// "é" gives "%C3%A9".
			foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
			{
				char c = (char)b;
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
					encoded.Append(c);
				else
					encoded.Append('%').Append(b.ToString("X2"));
			}
			return encoded.ToString();
		}

		/// <summary>The Authorization header: "Bearer token" for 2.0, a signed "OAuth ..." header for 1.0.</summary>
		public static string BuildAuthorizationHeader(OAuthClient client, string method, string url)
		{
			// Only the exact string "2.0" gives a bearer header. Any other version, null included,
			// is signed as 1.0.
			if (client.Version == "2.0")
				return "Bearer " + client.AccessToken;
			// The ordinal sort fixes the order in which the parameters appear in the header.
			SortedDictionary<string, string> oauth = new SortedDictionary<string, string>(StringComparer.Ordinal);
			oauth["oauth_consumer_key"] = client.ClientId ?? "";
			oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
			oauth["oauth_signature_method"] = client.SignMethod;
			oauth["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
			oauth["oauth_version"] = "1.0";
			if (!OperationUtils.Op(client.AccessToken))
				oauth["oauth_token"] = client.AccessToken;
			if (!OperationUtils.Op(client.Verifier))
				oauth["oauth_verifier"] = client.Verifier;
			// The signature is computed before it is added, so it is never part of its own base
			// string.
			oauth["oauth_signature"] = Sign(client, method, url, oauth);
			StringBuilder header = new StringBuilder("OAuth ");
			bool first = true;
			foreach (KeyValuePair<string, string> pair in oauth)
			{
				if (!first)
					header.Append(", ");
				header.Append(pair.Key).Append("=\"").Append(PercentEncode(pair.Value)).Append('"');
				first = false;
			}
			return header.ToString();
		}

		private static string Sign(OAuthClient client, string method, string url, SortedDictionary<string, string> oauth)
		{
			// The key is the encoded client secret, "&", then the encoded token secret, so a null
			// token secret gives "secret&". A PLAINTEXT signature is this key, which the header
			// encodes once more: "s&" appears as "s%26".
			string key = PercentEncode(client.ClientSecret) + "&" + PercentEncode(client.AccessTokenSecret);
			if (client.SignMethod == "PLAINTEXT")
				return key;
			// Every method other than PLAINTEXT is signed with HMAC-SHA1.
			Uri uri = new Uri(url);
			List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>(oauth);
			AddQuery(parameters, uri.Query.TrimStart('?'));
			if (client.ContentType == "application/x-www-form-urlencoded" && !OperationUtils.Op(client.PostData))
				AddQuery(parameters, client.PostData);
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> p in parameters)
				pairs.Add(PercentEncode(p.Key) + "=" + PercentEncode(p.Value));
			// Pairs are sorted after encoding, so parameters with the same name are ordered by
			// their values.
			pairs.Sort(StringComparer.Ordinal);
			// The base URL leaves out the query, and Authority omits a default port.
			string baseUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath;
			string signatureBase = method.ToUpper() + "&" + PercentEncode(baseUrl) + "&" + PercentEncode(string.Join("&", pairs.ToArray()));
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
		}

		private static void AddQuery(List<KeyValuePair<string, string>> parameters, string query)
		{
			foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string name = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				// '+' is read as a space only in values, not in names.
				string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				parameters.Add(new KeyValuePair<string, string>(name, value));
			}
		}

		/// <summary>Checks a token request's version (1.0 or 2.0).</summary>
		public static void o(DataRow2 request)
		{
			string version = request.PG("OAuthVersion");
			// An empty version passes this check.
			if (!OperationUtils.Op(version) && version != "1.0" && version != "2.0")
				throw new OperationException("OAuthOps", "The OAuthVersion " + version + " is not supported. Use 1.0 or 2.0.");
		}

		/// <summary>
		/// Asks the token endpoint for an access token and keeps its reply in client.sm(). Mode 1 is
		/// the App flow (a browser would return the verifier); here the verifier must be given.
		/// </summary>
		public static void S(OAuthClient client, ICommandContext context, bool post, int mode)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string authorization = null;
			if (client.Version == "1.0")
			{
				// In 1.0, the form stays empty and the request is authenticated by the signed
				// header alone. Setting the content type lets Sign include any PostData as form
				// parameters.
				client.ContentType = "application/x-www-form-urlencoded";
				authorization = BuildAuthorizationHeader(client, "POST", client.AccessTokenUrl);
			}
			else
			{
				// A null grant counts as CODE. An unknown grant adds no grant_type.
				string grant = (client.GrantType ?? "CODE").ToUpper();
				if (grant == "CODE")
				{
					if (OperationUtils.Op(client.Verifier))
						throw new OperationException("OAuthOps", "The Verifier is required to get an access token with the CODE grant type.");
					form["grant_type"] = "authorization_code";
					form["code"] = client.Verifier;
					if (!OperationUtils.Op(client.CallbackUrl))
						form["redirect_uri"] = client.CallbackUrl;
				}
				else if (grant == "PASSWORD")
				{
					form["grant_type"] = "password";
					form["username"] = client.User ?? "";
					form["password"] = client.Password ?? "";
				}
				else if (grant == "CLIENT")
				{
					form["grant_type"] = "client_credentials";
				}
				else if (grant == "REFRESH")
				{
					form["grant_type"] = "refresh_token";
					form["refresh_token"] = client.RefreshToken ?? "";
				}
				if (client.Options.Contains("useBasicAuthToGetToken"))
				{
					// With this option, the client id and secret go into a Basic header without
					// percent-encoding, and a null id or secret becomes empty text. Otherwise they
					// are sent as form fields.
					authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(client.ClientId + ":" + client.ClientSecret));
				}
				else
				{
					form["client_id"] = client.ClientId ?? "";
					if (!OperationUtils.Op(client.ClientSecret))
						form["client_secret"] = client.ClientSecret;
				}
				foreach (System.Collections.DictionaryEntry extra in client.GetParams())
					form[(string)extra.Key] = Convert.ToString(extra.Value);
			}

			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in form)
				pairs.Add(PercentEncode(pair.Key) + "=" + PercentEncode(pair.Value));
			// When PostData is given, it replaces the whole built form.
			string body = OperationUtils.DefaultIfEmpty(client.PostData, string.Join("&", pairs.ToArray()));

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(client.AccessTokenUrl);
			request.Method = "POST";
			// The token request always goes out without a proxy; the proxy inputs that
			// HttpTransport uses do not apply here.
			request.Proxy = null;
			request.Accept = "application/json";
			request.ContentType = "application/x-www-form-urlencoded";
			if (authorization != null)
				request.Headers["Authorization"] = authorization;
			byte[] data = Encoding.UTF8.GetBytes(body);
			using (Stream stream = request.GetRequestStream())
				stream.Write(data, 0, data.Length);
			string text;
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					text = reader.ReadToEnd();
			}
			catch (WebException e)
			{
				HttpWebResponse failed = e.Response as HttpWebResponse;
				if (failed == null)
					throw new OperationException("OAuthOps", e.Message, e);
				// The error body from the endpoint is included in the exception message.
				using (StreamReader reader = new StreamReader(failed.GetResponseStream()))
					throw new OperationException("OAuthOps", "The token endpoint answered " + (int)failed.StatusCode + ": " + reader.ReadToEnd());
			}

			ObjectDictionary reply = client.sm();
			reply.Clear();
			text = text.Trim();
			// A JSON object keeps string values as they are and writes other values as compact
			// JSON, so 3600 becomes "3600". Any other reply is read as form-encoded pairs.
			if (text.StartsWith("{"))
			{
				foreach (JProperty property in JObject.Parse(text).Properties())
					reply.Y(property.Name, property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Newtonsoft.Json.Formatting.None));
			}
			else
			{
				List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
				AddQuery(values, text);
				foreach (KeyValuePair<string, string> pair in values)
					reply.Y(pair.Key, pair.Value);
			}
			// A reply carrying an "error" key fails even when the HTTP status was a success.
			if (reply.ContainsKey("error"))
				throw new OperationException("OAuthOps", "The token endpoint refused: " + reply.q("error"));

			string token = (string)(reply.q("access_token") ?? reply.q("oauth_token"));
			if (token != null)
				client.AccessToken = token;
			if (reply.q("oauth_token_secret") != null)
				client.AccessTokenSecret = (string)reply.q("oauth_token_secret");
			reply.S("access_token");
			reply.S("oauth_token");
			reply.S("oauth_token_secret");
		}
	}
}
