using System;
using System.IO;
using System.Net;
using System.Text;

namespace rfo170L {
	/// <summary>
	/// HTTP client of the calls, handed on to the framework's HttpWebRequest: M adds a header, v sets
	/// the content type, f the accepted type, t the authorization, x the body (g as bytes), k posts,
	/// b gets, s is the reply text; a reply with an error status throws mu (the text stays in s).
	/// The call input gives the timeout (seconds).
	/// </summary>
	internal class cQ {
		private WebHeaderCollection headers = new WebHeaderCollection();
		private string contentType;
		private string accept;
		private byte[] body;
		private string response = "";
		private l listener;
		private int timeout = 60;
		private bool closed;

		public cQ(cSp input) : this(input, null) {}
		public cQ(cSp input, string target) {
			// The call input's "timeout" is in seconds; 60 is the default when it is missing or
			// when po.ee falls back.
			if (input != null && !po.eX(input.FO("timeout"))) timeout = po.ee(input.FO("timeout"), 60);
		}
		public void M(string name, string value) { headers[name] = value; }
		public void v(string type) { contentType = type; }
		public void f(string type) { accept = type; }
		public void t(string authorization) { headers[HttpRequestHeader.Authorization] = authorization; }
		public void x(string text) { body = Encoding.UTF8.GetBytes(text ?? ""); }
		public void g(byte[] data) { body = data; }
		/// <summary>The HTTP version to use (1.0 or 1.1).</summary>
		public void o(string version) {}
		public void o() { closed = true; }
		public bool q() { return closed; }
		public void y(l listener) { this.listener = listener; }
		public string s() { return response; }
		/// <summary>The text of an error reply.</summary>
		public string A() { return response; }
		public string k(string url) { return Send("POST", url); }
		public string b(string url) { return Send("GET", url); }

		private string Send(string method, string url) {
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			// Zero or below means no timeout. Otherwise seconds become milliseconds, so 30 gives
			// 30000.
			request.Timeout = timeout <= 0 ? System.Threading.Timeout.Infinite : timeout * 1000;
			// Restricted headers such as Accept or Content-Type throw ArgumentException when added
			// through M; v and f set them through the properties.
			foreach (string name in headers.AllKeys) {
				if (string.Equals(name, "Authorization", StringComparison.OrdinalIgnoreCase)) request.Headers[HttpRequestHeader.Authorization] = headers[name];
				else request.Headers[name] = headers[name];
			}
			if (contentType != null) request.ContentType = contentType;
			if (accept != null) request.Accept = accept;
			if (method == "POST") {
				// A POST always sends Content-Length, which is 0 when no body was set.
				byte[] data = body ?? new byte[0];
				request.ContentLength = data.Length;
				using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
			}
			HttpWebResponse reply;
			bool failed = false;
			try {
				reply = (HttpWebResponse)request.GetResponse();
			} catch (WebException e) {
				// With no reply at all, such as a timeout or name failure, only the message is
				// thrown and s keeps its earlier text.
				if (e.Response == null) throw new mu(e.Message);
				// An error status still carries a reply; it is read like a success so its text is
				// kept in s before mu is thrown.
				reply = (HttpWebResponse)e.Response;
				failed = true;
			}
			using (reply) {
				byte[] data;
				using (Stream stream = reply.GetResponseStream()) using (MemoryStream buffer = new MemoryStream()) {
					stream.CopyTo(buffer);
					data = buffer.ToArray();
				}
				// The reply is decoded as UTF-8 whatever charset it declares.
				response = Encoding.UTF8.GetString(data);
				if (listener != null) listener.O(1, 0, data.Length, data);
				// The message has the form "404 Not Found".
				if (failed) throw new mu((int)reply.StatusCode + " " + reply.StatusDescription);
			}
			return response;
		}
	}
}
