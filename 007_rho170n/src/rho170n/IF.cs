using System;
using System.IO;
using System.Net;
using System.Text;

namespace rho170n
{
	/// <summary>Receives the transfer events of an IF request.</summary>
	internal interface Ia
	{
	}

	/// <summary>Receives the header events of an IF request.</summary>
	internal interface z
	{
	}

	/// <summary>
	/// The HTTP client of the operations, over the framework's HttpWebRequest: v(url) sets the
	/// address, u the Accept type, b the Content-Type, C the body; T sends GET, w POST, n DELETE.
	/// Afterwards v() is the status, k() the body bytes, J() the body text and m() the headers.
	/// An error status throws kv with the status line ("404 Not Found").
	/// </summary>
	internal class IF
	{
		private readonly Isu settings;
		private readonly string connectionId;
		private object sink;
		private bool binary;
		private string url;
		private string accept;
		private string contentType;
		private string body;
		private int status;
		private byte[] response = new byte[0];
		private IIH<string, string> headers = new IIH<string, string>(StringComparer.OrdinalIgnoreCase);

		public IF(Isu settings, string connectionId)
		{
			// A null settings item becomes an empty one, so every Hf lookup below returns null and
			// the defaults apply: keep-alive on and a 60-second timeout.
			this.settings = settings ?? new Isu();
			this.connectionId = connectionId;
		}

		public void h(object eventSink) { sink = eventSink; }
		/// <summary>Whether the response is read as bytes (k) rather than text (J).</summary>
		public void F(bool readBinary) { binary = readBinary; }
		public void v(string address) { url = address; }
		public int v() { return status; }
		public void u(string acceptType) { accept = acceptType; }
		public void b(string type) { contentType = type; }
		public void C(string text) { body = text; }
		public byte[] k() { return response; }
		public string J() { return Encoding.UTF8.GetString(response); }
		public IIH<string, string> m() { return headers; }

		public void T() { Send("GET", false); }
		public void w() { Send("POST", true); }
		public void n() { Send("DELETE", false); }

		/// <summary>Ends the exchange; the address stays for a following request.</summary>
		public void P()
		{
			body = null;
		}

		private void Send(string method, bool withBody)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			// A null proxy sends the request directly and ignores any system proxy.
			request.Proxy = null;
			request.KeepAlive = RG.Z(settings.Hf("UseHttpKeepAlive"), true);
			// The setting is in seconds: 60 becomes 60000 ms. Zero or a negative value leaves the
			// framework's own timeout in place.
			int timeout = RG.P(settings.Hf("timeout"), 60);
			if (timeout > 0)
				request.Timeout = timeout * 1000;
			if (!RG.xW(accept))
				request.Accept = accept;
			if (Ild.A(settings.Hf("authscheme"), "BASIC") && !RG.xW(settings.Hf("user")))
			{
				// The token is base64 of "user:password". A missing password gives "user:".
				string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.Hf("user") + ":" + RG.NN(settings.Hf("password"), "")));
				request.Headers["Authorization"] = "Basic " + token;
			}
			else if (Ild.A(settings.Hf("authscheme"), "NEGOTIATE"))
				request.UseDefaultCredentials = true;
			// Each line is one "Name: value" header. Lines with no colon, or with the colon first,
			// are skipped.
			foreach (string line in RG.I(settings.Hf("customheaders"), true, "\n"))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
					request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			if (withBody && !RG.xW(body))
			{
				byte[] data = Encoding.UTF8.GetBytes(body);
				request.ContentType = RG.NN(contentType, "application/octet-stream");
				request.ContentLength = data.Length;
				using (Stream stream = request.GetRequestStream())
					stream.Write(data, 0, data.Length);
			}
			else if (withBody)
				request.ContentLength = 0;
			HttpWebResponse reply;
			try
			{
				reply = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				// Error statuses arrive as a WebException that still carries the response, so its
				// headers and body are read like a success. Failures with no response, such as a
				// timeout or a refused connection, throw at once.
				reply = e.Response as HttpWebResponse;
				if (reply == null)
					throw new kv("HTTP", e.Message);
			}
			using (reply)
			{
				status = (int)reply.StatusCode;
				// The headers are replaced on each request, never merged with those of the
				// previous one.
				headers = new IIH<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string name in reply.Headers.AllKeys)
					headers.b(name, reply.Headers[name]);
				using (Stream stream = reply.GetResponseStream())
				using (MemoryStream buffer = new MemoryStream())
				{
					stream.CopyTo(buffer);
					response = buffer.ToArray();
				}
				// The status is checked only after the body is read. That way the error text ends
				// in the server's message, and k() and J() still hold the body after the throw.
				if (status >= 400)
					throw new kv("HTTP", "HTTP protocol error. " + status + " " + reply.StatusDescription + ". " + J().Trim());
			}
		}
	}
}
