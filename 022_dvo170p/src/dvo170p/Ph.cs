using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace dvo170p
{
	/// <summary>
	/// An HTTP request: the options item gives the credentials (user, password, authscheme),
	/// timeout, custom headers and header:name#/header:value#. The body is handed to the event
	/// sink in blocks as it arrives (v with code 1, then d(1) at the end) and kept as text up to
	/// the collect limit (j).
	/// </summary>
	internal class Ph
	{
		private readonly PNk options;
		private PY sink;
		private string url;
		private string postData;
		private string contentType;
		/// <summary>
		/// The limit counts characters and is checked before each block is added. Collected text
		/// can pass it by one block: at 102399 characters, a 10240-byte block may add up to 10240
		/// more.
		/// </summary>
		private int collectLimit = 102400;
		private readonly PAl headers = new PAl();
		private readonly PAl responseHeaders = new PAl();
		private string response;
		private HttpWebRequest request;

		public Ph(PNk options) { this.options = options ?? new PNk(); }

		public void h(PY sink) { this.sink = sink; }
		public void s(string url) { this.url = url; }
		public string T() { return url; }
		public void j(int limit) { collectLimit = limit; }
		public void E(string data) { postData = data; }
		public string G() { return postData; }
		public void M(string type) { contentType = type; }
		public void M() { contentType = null; }
		public void w(string name, string value) { headers.h(name, value); }
		/// <summary>The response text (as much as was collected); null before a response.</summary>
		public string b() { return response; }
		public PAl P() { return responseHeaders; }

		/// <summary>Aborts a running request.</summary>
		public void u()
		{
			if (request != null)
				request.Abort();
		}

		/// <summary>Sends the request and reads the response; an HTTP error status throws, with its body kept in b().</summary>
		public void X(string method)
		{
			request = (HttpWebRequest)WebRequest.Create(url);
			// MERGE goes out as PUT.
			request.Method = method == "MERGE" ? "PUT" : method;
			// The timeout is in seconds: 60 becomes 60000 ms for both the connect and the
			// read/write timeout. Zero or less keeps the HttpWebRequest defaults.
			int timeout = oU.k(options.lg("timeout"), 60);
			if (timeout > 0)
				request.Timeout = request.ReadWriteTimeout = timeout * 1000;
			string user = options.lg("user");
			if (!oU.Pd(user) && !PAM.I(options.lg("authscheme"), "NONE"))
			{
				request.Credentials = new NetworkCredential(user, options.lg("password"));
				// The Basic header is set as well as Credentials because HttpWebRequest sends
				// Credentials only after a 401 challenge. Setting the header makes the first
				// request carry them.
				if (oU.Pd(options.lg("authscheme")) || PAM.I(options.lg("authscheme"), "BASIC"))
					request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + options.lg("password")));
			}
			// Headers are set in three passes: customheaders, then header:name#, then those added
			// through w. A later pass overwrites an earlier header of the same name, including the
			// Authorization header set above.
			foreach (string line in oU.u(options.lg("customheaders"), true, new char[] { '\r', '\n' }, true, true))
			{
				int colon = line.IndexOf(':');
				// Lines without a colon, or starting with one, are skipped. Only the first colon
				// splits, so "X-A: b:c" sets X-A to "b:c".
				if (colon > 0)
					request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			for (int i = 0; i < options.lx("header:name"); i++)
				request.Headers[options.QS("header:name", i)] = options.QS("header:value", i);
			PAY names = headers.u();
			while (names.Kv())
			{
				string name = (string)names.KB();
				request.Headers[name] = (string)headers.s(name);
			}
			// Only POST and PUT, including MERGE, send a body, UTF-8 encoded. For other methods
			// postData is ignored.
			if (postData != null && (request.Method == "POST" || request.Method == "PUT"))
			{
				request.ContentType = contentType;
				byte[] body = Encoding.UTF8.GetBytes(postData);
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			HttpWebResponse answer;
			try
			{
				answer = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex)
			{
				// The error body is kept so b() can show it after the throw, and an empty body is
				// replaced by the exception message. Without a response, such as on a timeout, b()
				// keeps its earlier value. "throw;" keeps the original stack.
				if (ex.Response != null)
				{
					using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
						response = reader.ReadToEnd();
					if (response.Length == 0)
						response = ex.Message;
				}
				throw;
			}
			using (answer)
			{
				foreach (string name in answer.Headers.AllKeys)
					responseHeaders.h(name.ToLower(), answer.Headers[name]);
				StringBuilder collected = new StringBuilder();
				// One decoder for the whole stream carries state across reads, so a multi-byte
				// UTF-8 character split between two blocks still decodes.
				Decoder decoder = Encoding.UTF8.GetDecoder();
				byte[] buffer = new byte[10240];
				long total = 0;
				using (Stream stream = answer.GetResponseStream())
				{
					int count;
					while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						total += count;
						// Each block is a fresh copy because the next read reuses the buffer and
						// the sink may keep what it gets.
						byte[] block = new byte[count];
						Array.Copy(buffer, block, count);
						if (sink != null)
							sink.v(1, total, count, block);
						if (collected.Length < collectLimit)
						{
							char[] chars = new char[decoder.GetCharCount(block, 0, count)];
							decoder.GetChars(block, 0, count, chars, 0);
							collected.Append(chars);
						}
					}
				}
				// This is reached only when the whole body was read. An error throws before d(1).
				if (sink != null)
					sink.d(1);
				response = collected.ToString();
			}
		}
	}

	/// <summary>OAuth settings of a request, read from the operation's inputs.</summary>
	internal class YPb
	{
		internal string version, token, tokenSecret, clientId, clientSecret, signMethod, contentType, body;

		public static YPb NI(PvS context)
		{
			YPb oauth = new YPb();
			oauth.version = context.lJ("version");
			oauth.token = context.lJ("token");
			oauth.tokenSecret = context.lJ("token_secret");
			oauth.clientId = context.lJ("client_id");
			oauth.clientSecret = context.lJ("client_secret");
			oauth.signMethod = oU.nF(context.lJ("sign_method"), "HMAC-SHA1");
			return oauth;
		}

		public void oM(string type) { contentType = type; }
		public void oo(string data) { body = data; }
	}

	/// <summary>OAuth header building: 2.0 sends the bearer token, 1.0 signs the request.</summary>
	internal static class YPS
	{
		/// <summary>RFC 3986 percent-encoding.</summary>
		public static string D(string value) { return Uri.EscapeDataString(value ?? ""); }

		public static string j(YPb oauth, string method, string url)
		{
			// Only exactly "2.0" sends a bearer token. Any other version, including null, is
			// signed as 1.0.
			if (oauth.version == "2.0")
				return "Bearer " + oauth.token;
			string nonce = Guid.NewGuid().ToString("N");
			// Unix time in whole seconds.
			string timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
			// Ordinal order sorts the parameters by name for the signature base. A query or body
			// parameter with the same name as another, or as an oauth_ one, overwrites it, so only
			// one value per name is signed.
			System.Collections.Generic.SortedDictionary<string, string> parameters = new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
			parameters["oauth_consumer_key"] = oauth.clientId ?? "";
			parameters["oauth_nonce"] = nonce;
			parameters["oauth_signature_method"] = oauth.signMethod;
			parameters["oauth_timestamp"] = timestamp;
			parameters["oauth_token"] = oauth.token ?? "";
			parameters["oauth_version"] = "1.0";
			Uri uri = new Uri(url);
			string query = uri.Query.TrimStart('?');
			// Body parameters are signed only for exactly this content type.
			if (oauth.body != null && oauth.contentType == "application/x-www-form-urlencoded")
				query = query.Length == 0 ? oauth.body : query + "&" + oauth.body;
			foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				// A pair without "=" is signed with an empty value.
				parameters[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			StringBuilder normal = new StringBuilder();
			foreach (var pair in parameters)
				normal.Append(normal.Length == 0 ? "" : "&").Append(D(pair.Key)).Append('=').Append(D(pair.Value));
			// Scheme, host and path only, because the query is already among the parameters.
			string baseUrl = uri.GetLeftPart(UriPartial.Path);
			// Null secrets become empty. With PLAINTEXT this key is itself the signature.
			string key = D(oauth.clientSecret) + "&" + D(oauth.tokenSecret);
			string signature = key;
			if (oauth.signMethod != "PLAINTEXT")
			{
				// Every method other than PLAINTEXT is signed with HMAC-SHA1 over the method, URL
				// and parameters, each encoded and joined by "&". The method must be given exactly
				// as it is sent.
				using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
					signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(method + "&" + D(baseUrl) + "&" + D(normal.ToString()))));
			}
			return "OAuth oauth_consumer_key=\"" + D(oauth.clientId) + "\", oauth_token=\"" + D(oauth.token) + "\", oauth_nonce=\"" + nonce
				+ "\", oauth_timestamp=\"" + timestamp + "\", oauth_signature_method=\"" + oauth.signMethod + "\", oauth_version=\"1.0\", oauth_signature=\"" + D(signature) + "\"";
		}
	}

	/// <summary>OAuth 2.0: exchanges a code, refresh token or client credentials for an access token at OAuthAccessTokenURL.</summary>
	internal class YPA : PN
	{
		public string p()
		{
			return "<rsb:info desc='Gets an OAuth access token.'><input name='verifier' desc='The verifier code returned by the authorization URL.'/><output name='OAuthAccessToken' desc='The access token.'/><output name='OAuthRefreshToken' desc='The refresh token.'/><output name='ExpiresIn' desc='The lifetime of the token in seconds.'/></rsb:info>";
		}

		public void e(PvS context)
		{
			string refresh = context.lJ("oauthrefreshtoken");
			string verifier = context.lJ("verifier");
			// A verifier exchanges a code; otherwise a refresh token refreshes, then the password
			// grant applies if asked, and client credentials come last.
			string grant = !oU.Pd(verifier) ? "authorization_code" : !oU.Pd(refresh) ? "refresh_token" : PAM.I(context.lJ("oauthgranttype"), "PASSWORD") ? "password" : "client_credentials";
			string body = "grant_type=" + grant + "&client_id=" + oU.PE(context.lJ("oauthclientid")) + "&client_secret=" + oU.PE(context.lJ("oauthclientsecret"));
			if (grant == "authorization_code")
				body += "&code=" + oU.PE(verifier) + "&redirect_uri=" + oU.PE(context.lJ("callbackurl"));
			else if (grant == "refresh_token")
				body += "&refresh_token=" + oU.PE(refresh);
			else if (grant == "password")
				body += "&username=" + oU.PE(context.lJ("user")) + "&password=" + oU.PE(context.lJ("password"));
			Ph http = new Ph(context.lO());
			http.s(oU.nF(context.lJ("oauthrefreshtokenurl"), context.lJ("oauthaccesstokenurl")));
			http.M("application/x-www-form-urlencoded");
			http.E(body);
			// This throws on an HTTP error status, so nothing below runs and no outputs are set.
			http.X("POST");
			
			// After a successful X, b() holds the collected text and is never null.
			string text = http.b().Trim();
			if (text.StartsWith("{"))
			{
				// This is a light scan, not a JSON parser. A value ends at a quote, comma or brace
				// and is kept as written, escapes included.
				// {"access_token":"abc","expires_in":3600} gives OAuthAccessToken abc and
				// ExpiresIn 3600.
				foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(text, "\"(access_token|refresh_token|expires_in)\"\\s*:\\s*\"?([^\",}]*)"))
					context.QB(m.Groups[1].Value == "access_token" ? "OAuthAccessToken" : m.Groups[1].Value == "refresh_token" ? "OAuthRefreshToken" : "ExpiresIn", m.Groups[2].Value);
			}
			else
			{
				foreach (string pair in text.Split('&'))
				{
					// Pairs that do not split into exactly two parts are skipped, so a value with
					// an unescaped "=" is not read.
					string[] kv = pair.Split('=');
					if (kv.Length == 2 && kv[0] == "access_token")
						context.QB("OAuthAccessToken", Uri.UnescapeDataString(kv[1]));
				}
			}
			context.lJ();
		}
	}

	/// <summary>OAuth 2.0: the URL where the user authorizes the application.</summary>
	internal class YPh : PN
	{
		public string p()
		{
			return "<rsb:info desc='Gets the authorization URL.'><input name='callbackurl' desc='The URL the user is sent back to.'/><output name='URL' desc='The authorization URL.'/></rsb:info>";
		}

		public void e(PvS context)
		{
			string url = context.lJ("oauthauthorizationurl");
			// Uses "&" when the URL already has a query. oauthauthorizationurl must be set,
			// because a null URL throws here.
			url += (url.IndexOf('?') < 0 ? "?" : "&") + "response_type=code&client_id=" + oU.PE(context.lJ("oauthclientid")) + "&redirect_uri=" + oU.PE(context.lJ("callbackurl"));
			context.QB("URL", url);
			context.lJ();
		}
	}
}
