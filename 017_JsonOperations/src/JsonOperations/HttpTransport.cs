using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace JsonOperations
{
	/// <summary>Transfer events of the HTTP transport (direction 1 = response body).</summary>
	internal interface IHttpEvents
	{
		/// <summary>
		/// Direction is always 1 here, because Read only reports the response body.
		/// </summary>
		void OnStartTransfer(int direction);
		void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void OnEndTransfer(int direction);
		void OnHeader(string field, string value);
		void OnStatus(string httpVersion, int statusCode, string description);
	}

	/// <summary>Log events of the HTTP transport.</summary>
	internal interface ITransferEvents
	{
		void OnLog(int logLevel, string message, string logType);
	}

	/// <summary>
	/// The HTTP client of the operations, on the framework's HttpWebRequest: proxy, BASIC auth
	/// header, DIGEST/NTLM/NEGOTIATE through credentials, custom headers and cookies from the
	/// inputs; the response body is handed to the listener as it arrives.
	/// </summary>
	internal class HttpTransport
	{
		private readonly DataRow2 inputs;
		private IHttpEvents listener;
		private string url;
		private string postData;
		private string contentType;
		private int logLimit;
		/// <summary>
		/// Header names are compared without case, so SetHeader("Accept", ...) followed by
		/// SetHeader("accept", ...) keeps one entry, and the last value wins.
		/// </summary>
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly ObjectDictionary responseHeaders = new ObjectDictionary();
		private string statusLine;
		private HttpWebRequest request;

		public HttpTransport(DataRow2 inputs)
		{
			this.inputs = inputs;
		}

		public void SetListener(IHttpEvents value) { listener = value; }
		public void SetUrl(string value) { url = value; }
		public string GetUrl() { return url; }
		public void SetTransferLogLimit(int value) { logLimit = value; }
		public void SetPostData(string value) { postData = value; }
		public string GetPostData() { return postData; }
		public void SetContentType(string value) { contentType = value; }
		public void SetHeader(string name, string value) { headers[name] = value; }
		public string GetStatusLine() { return statusLine; }
		public ObjectDictionary GetResponseHeaders() { return responseHeaders; }

		public void Interrupt()
		{
			// The field is read once, so the null check and Abort act on the same request even if
			// Reset clears the field between them.
			HttpWebRequest current = request;
			if (current != null)
				current.Abort();
		}

		public void Reset()
		{
			postData = null;
			contentType = null;
			headers.Clear();
			request = null;
		}

		public void Send(string method)
		{
			request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			// The timeout is given in seconds, with 60 as the default. For example, 30 becomes
			// 30000 ms for both the connect timeout and the read/write timeout. Zero or a negative
			// value leaves the framework defaults in place.
			int timeout = OperationUtils.ParseInt(inputs.PG("timeout"), 60);
			if (timeout > 0)
				request.Timeout = request.ReadWriteTimeout = timeout * 1000;
			ApplyProxy();
			ApplyAuth();
			// Each header:name entry is paired by index with the header:value entry at the same
			// position.
			for (int i = 0; i < inputs.PA("header:name"); i++)
				request.Headers[inputs.GetValueAt("header:name", i)] = inputs.GetValueAt("header:value", i);
			string custom = inputs.PG("customheaders");
			if (!OperationUtils.Op(custom))
			{
				// Each line holds one "Name: value" header. A line with no colon, or with a colon
				// in the first position, is skipped. The split happens at the first colon, so
				// "X-Time: 10:30" keeps "10:30" as the value.
				foreach (string line in custom.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.IndexOf(':');
					if (colon > 0)
						request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
			foreach (string name in inputs.GetNames())
			{
				if (name.StartsWith("cookie:", StringComparison.OrdinalIgnoreCase))
				{
					if (request.CookieContainer == null)
						request.CookieContainer = new CookieContainer();
					// Every input named "cookie:NAME" becomes a cookie for the request URI.
					// Substring(7) drops the "cookie:" prefix, so "cookie:sid" yields the cookie
					// "sid".
					request.CookieContainer.Add(request.RequestUri, new Cookie(name.Substring(7), inputs.PG(name)));
				}
			}
			// Headers from SetHeader are applied last, so they replace any same-named headers
			// taken from the inputs.
			foreach (KeyValuePair<string, string> header in headers)
				request.Headers[header.Key] = header.Value;
			// A body is written only when post data was set and the method is neither GET nor
			// DELETE.
			if (postData != null && method != "GET" && method != "DELETE")
			{
				byte[] body = Encoding.UTF8.GetBytes(postData);
				request.ContentType = contentType;
				// The length is counted in UTF-8 bytes, not characters: "é" adds 2 bytes.
				request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}

			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				// A WebException without a response (name lookup, timeout, Abort) is rethrown
				// unchanged. An error status still has its headers and status read before
				// ReaderException carries the status line.
				response = e.Response as HttpWebResponse;
				if (response == null)
					throw;
				Read(response);
				throw new ReaderException(statusLine);
			}
			Read(response);
		}

		private void Read(HttpWebResponse response)
		{
			using (response)
			{
				// For example: "HTTP/1.1 404 Not Found".
				statusLine = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription;
				// The dictionary is cleared for each response, so headers from an earlier request
				// do not carry over. The names stored in it are lowercased, while OnHeader
				// receives them as sent.
				responseHeaders.Clear();
				foreach (string name in response.Headers.AllKeys)
				{
					responseHeaders.Y(name.ToLower(), response.Headers[name]);
					if (listener != null)
						listener.OnHeader(name, response.Headers[name]);
				}
				if (listener != null)
					listener.OnStatus("HTTP/" + response.ProtocolVersion, (int)response.StatusCode, response.StatusDescription);
				// From status 400 upward, the body is not read and no transfer events are raised.
				if ((int)response.StatusCode >= 400)
					return;
				if (listener != null)
					listener.OnStartTransfer(1);
				using (Stream stream = response.GetResponseStream())
				{
					byte[] buffer = new byte[10240];
					long total = 0;
					int read;
					while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						total += read;
						// A fresh array is made for each chunk because the buffer is reused on the
						// next Read, and the listener may keep the chunk.
						byte[] chunk = new byte[read];
						Array.Copy(buffer, chunk, read);
						if (listener != null)
							listener.OnTransfer(1, total, response.ContentLength > 0 ? (int)(total * 100 / response.ContentLength) : 0, chunk);
					}
				}
				if (listener != null)
					listener.OnEndTransfer(1);
			}
		}

		private void ApplyProxy()
		{
			string server = inputs.PG("proxy_server");
			// proxy_auto takes precedence over proxy_server. When neither is used, Proxy is null
			// and the request goes out directly.
			if (OperationUtils.ParseBool(inputs.PG("proxy_auto"), false))
			{
				request.Proxy = WebRequest.DefaultWebProxy;
			}
			else if (!OperationUtils.Op(server))
			{
				// The proxy port defaults to 80.
				WebProxy proxy = new WebProxy(server, OperationUtils.ParseInt(inputs.PG("proxy_port"), 80));
				if (!OperationUtils.Op(inputs.PG("proxy_user")))
					proxy.Credentials = new NetworkCredential(inputs.PG("proxy_user"), inputs.PG("proxy_password"));
				request.Proxy = proxy;
			}
			else
			{
				request.Proxy = null;
			}
		}

		private void ApplyAuth()
		{
			string user = inputs.PG("user");
			if (OperationUtils.Op(user))
				return;
			// The scheme is matched without case and defaults to BASIC. Any other scheme adds no
			// credentials at all.
			string scheme = OperationUtils.DefaultIfEmpty(inputs.PG("authscheme"), "BASIC").ToUpper();
			string password = inputs.PG("password") ?? "";
			if (scheme == "BASIC")
			{
				// The header is sent up front, without waiting for a challenge. It is
				// "user:password" in UTF-8, Base64-encoded.
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
			}
			else if (scheme == "DIGEST" || scheme == "NTLM" || scheme == "NEGOTIATE")
			{
				CredentialCache cache = new CredentialCache();
				// These credentials are registered only for the request URL as a prefix, and the
				// framework uses them after the server's challenge.
				cache.Add(new Uri(url), scheme == "DIGEST" ? "Digest" : scheme == "NTLM" ? "NTLM" : "Negotiate", new NetworkCredential(user, password));
				request.Credentials = cache;
			}
		}
	}
}
