using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonOperations
{
	// The engines under the wrappers of EvdeFen_JSON_WCF.cs (ClientSession, MessageWrapper,
	// ConnectionWrapper, JsonReaderWrapper), called by their short member names. JsonReaderCore is
	// the cursor the handle-based reader (JsonHandles, JsonLoopOperation, JsonMapOperation) moves
	// over a JSON document; ClientEngine sends HTTP requests on HttpWebRequest; HttpEngine and
	// ConnectionHandler keep the data written to them.

	/// <summary>An error of an engine (the wrappers turn it into ClientException).</summary>
	internal class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message)
		{
		}

		public ConnectionException(string message, Exception inner) : base(message, inner)
		{
		}

		public readonly int Code;

		public ConnectionException(int code, string message) : base(message)
		{
			Code = code;
		}

		/// <summary>
		/// inner must not be null, since its Message becomes the message.
		/// </summary>
		public ConnectionException(Exception inner) : this(inner, t(inner), inner.Message)
		{
		}

		public ConnectionException(Exception inner, int code, string message) : base(message, inner)
		{
			Code = code;
		}

		/// <summary>The error code of an exception (a socket's error code; 0 otherwise).</summary>
		public static int t(Exception e)
		{
			// A nested ConnectionException passes its Code on. Any other exception gives 0.
			return e is System.Net.Sockets.SocketException ? ((System.Net.Sockets.SocketException)e).ErrorCode : e is ConnectionException ? ((ConnectionException)e).Code : 0;
		}
	}

	/// <summary>Shared values of the connection layer (f: the empty buffer).</summary>
	internal abstract class ConnectionBase
	{
		public static readonly byte[] f = new byte[0];

		/// <summary>The lock of a connection's state (waiters are woken with LockHelper.g).</summary>
		protected internal readonly object byl = new object();
		protected internal readonly object Owner;

		protected ConnectionBase() { }

		protected ConnectionBase(object owner)
		{
			Owner = owner;
		}

		/// <summary>Whether the system is not Windows (a bind to port 0 may then fail and be left to Connect).</summary>
		public static bool B() { return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX; }
	}

	internal class ClientException : OperationException
	{
		public ClientException(Exception inner) : base("ClientError", inner.Message, inner)
		{
		}
	}

	internal static class ByteUtilities
	{
		public static byte[] iT(string text) { return Encoding.ASCII.GetBytes(text); }
		public static string @if(byte[] data) { return Encoding.ASCII.GetString(data); }
		public static string D(byte[] data, int offset, int length) { return Encoding.ASCII.GetString(data, offset, length); }

		/// <summary>length bytes of data from offset.</summary>
		public static byte[] F(byte[] data, int offset, int length)
		{
			byte[] part = new byte[length];
			// Throws when offset + length runs past the end of data.
			Array.Copy(data, offset, part, 0, length);
			return part;
		}

		public static bool id(string text) { return string.IsNullOrEmpty(text); }

		public static bool bk(string text, string suffix) { return text != null && text.EndsWith(suffix, StringComparison.OrdinalIgnoreCase); }

		/// <summary>Writes value big-endian in length bytes.</summary>
		public static void k(long value, byte[] buffer, int offset, int length)
		{
			// Bytes above length are dropped: 0x010203 written in 2 bytes gives {0x02, 0x03}.
			for (int i = length - 1; i >= 0; i--, value >>= 8)
				buffer[offset + i] = (byte)value;
		}

		/// <summary>Reads a big-endian value of length bytes.</summary>
		public static long FF(byte[] buffer, int offset, int length)
		{
			long value = 0;
			for (int i = 0; i < length; i++)
				value = (value << 8) | buffer[offset + i];
			return value;
		}

		public static void pD(long value, byte[] buffer, int offset, int length) { k(value, buffer, offset, length); }
		public static long FC(byte[] buffer, int offset, int length) { return FF(buffer, offset, length); }
	}

	/// <summary>Data handed to an engine: text, bytes, or a request (kind and up to three strings).</summary>
	internal class Payload
	{
		internal readonly int Kind;
		internal readonly byte[] Data;
		internal readonly string[] Strings;

		/// <summary>
		/// A null text gives null Data. Kind is 0 for text and bytes, with no strings.
		/// </summary>
		public Payload(string text) : this(0, text == null ? null : Encoding.UTF8.GetBytes(text))
		{
		}

		public Payload(byte[] data) : this(0, data)
		{
		}

		private Payload(int kind, byte[] data)
		{
			Kind = kind;
			Data = data;
			Strings = new string[0];
		}

		/// <summary>
		/// Data stays null for this kind of payload.
		/// </summary>
		public Payload(int kind, string first, string second, string third)
		{
			Kind = kind;
			Strings = new string[] { first, second, third };
		}

		public Payload(int kind, byte[] data, string first, string second)
		{
			Kind = kind;
			Data = data;
			Strings = new string[] { first, second };
		}
	}

	internal class HeaderEntry
	{
		internal readonly string Name;
		internal readonly string Value;

		public HeaderEntry(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}

	internal class NameValuePair
	{
		internal readonly string Host;
		internal readonly int Port;

		public NameValuePair(string host, int port)
		{
			Host = host;
			Port = port;
		}
	}

	/// <summary>Where a response body goes (kept in memory).</summary>
	internal class ResponseBody
	{
		internal readonly MemoryStream Data = new MemoryStream();
	}

	/// <summary>A stream given to an engine as its output.</summary>
	internal class ConnectionMessage
	{
		internal readonly Stream Stream;

		private ConnectionMessage(Stream stream)
		{
			Stream = stream;
		}

		public static explicit operator ConnectionMessage(Stream stream) { return new ConnectionMessage(stream); }
	}

	// Event sides of the wrappers (they pass themselves to their engine).
	internal interface IConnection { }
	internal interface IConnectionEvents { }
	internal interface ISession { }
	internal interface ISessionEvents { }
	internal interface IJsonReader { }

	/// <summary>Base of ClientSession (its engine's owner).</summary>
	internal class S
	{
	}

	/// <summary>Base of HttpRequestBase.</summary>
	internal abstract class RequestBase
	{
	}

	/// <summary>Receives ClientSession's events (each does nothing unless overridden).</summary>
	internal class RequestHandler
	{
		public virtual void U(byte[] data, string first, string second, string third, bool flag) { }
		public virtual void W(byte[] data, string first, string second, string third, int start, int count) { }
		public virtual void Y(string text) { }
		public virtual void q(int code, string text) { }
		public virtual void s(string first, int number, string second, int count) { }
	}

	internal class RequestOptions : ConnectionListener
	{
	}

	/// <summary>Receives MessageWrapper's events (each does nothing unless overridden).</summary>
	internal class ConnectionListener
	{
		public virtual void P(int code, string text) { }
		public virtual void P(string first, int code, string second) { }
		public virtual void X(string first, string second) { }
		public virtual void X(string text) { }
		public virtual void b(byte[] data, string first, string second, string third, bool[] flags) { }
		public virtual void b(int code, long position, int count, byte[] data) { }
		public virtual void d(int code, string text) { }
		public virtual void d(int code, string first, string second) { }
		public virtual void h(string first, string second, string third, string fourth, string fifth, bool flag) { }
		public virtual void m(string text, bool[] flags) { }
		public virtual void m(int code) { }
		public virtual void s(int code) { }
		public virtual void s(int code, string text) { }
		public virtual void s(string first, int code, string second) { }
	}

	internal class SessionOptions : SessionListener
	{
	}

	/// <summary>Receives ConnectionWrapper's events (each does nothing unless overridden).</summary>
	internal class SessionListener
	{
		public virtual void L(string text, byte[] data, bool flag) { }
		public virtual void L(string text) { }
		public virtual void L(string first, string second) { }
		public virtual void Q(string first, int code, string second) { }
		public virtual void W(string text, byte[] data, string first, string second, string third, bool[] flags) { }
		public virtual void X(string first, int code, string second) { }
		public virtual void m(string text, int code, bool[] flags) { }
		public virtual void n(string first, int code, string second) { }
	}

	internal class ReaderOptionsBase : ReaderOptions
	{
	}

	/// <summary>Receives JsonReaderWrapper's events (each does nothing unless overridden).</summary>
	internal class ReaderOptions
	{
		public virtual void K(string text) { }
		public virtual void Q(string text) { }
		public virtual void T(string text) { }
		public virtual void n(string text) { }
		public virtual void n(int code, string text) { }
		public virtual void u(string text) { }
	}

	/// <summary>The engine of ClientSession: keeps what is written and reads it back.</summary>
	internal class HttpEngine : IDisposable
	{
		private readonly MemoryStream written = new MemoryStream();
		private byte[] marker = new byte[0];
		private string name = "";
		private int mode;

		public HttpEngine(S owner, S events)
		{
		}

		public void Y(byte[] value) { marker = value ?? new byte[0]; }
		public void E(string value) { name = value; }
		public void B(int value) { mode = value; }

		public void t(Payload payload)
		{
			// Only the bytes are kept. A request-style payload with no Data adds nothing.
			if (payload.Data != null)
				written.Write(payload.Data, 0, payload.Data.Length);
		}

		/// <summary>
		/// ToArray copies, so later writes do not change a reader already handed out.
		/// </summary>
		public PayloadReader I() { return new PayloadReader(written.ToArray()); }

		public void Dispose() { written.Dispose(); }
	}

	/// <summary>What a ClientSession reads: all bytes (U), the text (fI), the first line (fd), the status line (fB).</summary>
	internal class PayloadReader
	{
		private readonly byte[] data;

		internal PayloadReader(byte[] data)
		{
			this.data = data;
		}

		public byte[] U() { return data; }
		public string fI() { return Encoding.UTF8.GetString(data); }

		public string fd()
		{
			string text = fI();
			// The first line ends at the first '\r' or '\n'. Text without either is returned
			// whole.
			int end = text.IndexOfAny(new char[] { '\r', '\n' });
			return end < 0 ? text : text.Substring(0, end);
		}

		public string fB() { return fd(); }
	}

	/// <summary>Base of ClientEngine: the protocol version (t).</summary>
	internal class ClientBase
	{
		protected string protocol = "";

		public void t(string value) { protocol = value; }
	}

	/// <summary>The URL parts of ClientEngine's request.</summary>
	internal class UrlParts
	{
		internal int Port;
		internal string Path = "";
		internal string Query = "";
		internal int Timeout = 60;
		internal string Method = "GET";

		public void l(int value) { Port = value; }
		public void D(string value) { Path = value; }
		public void t(string value) { Query = value; }
		public void F(int value) { Timeout = value; }
		public void M(string value) { Method = value; }
	}

	/// <summary>Transfer options of ClientEngine.</summary>
	internal class TransferOptions
	{
		internal int MaxLength;
		internal bool AllowCompression;
		internal string Parameter;
		internal int IntParameter;
		internal string StringParameter;

		public void R(int value) { MaxLength = value; }
		public void N(bool value) { AllowCompression = value; }
		public void Y(string value) { Parameter = value; }
		public void c(int value) { IntParameter = value; }
		public void q(string value) { StringParameter = value; }
	}

	/// <summary>The engine of MessageWrapper: an HTTP request on HttpWebRequest and its response.</summary>
	internal class ClientEngine : ClientBase, IDisposable
	{
		private readonly List<HeaderEntry> headers = new List<HeaderEntry>();
		private readonly UrlParts url = new UrlParts();
		private readonly TransferOptions options = new TransferOptions();
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string host = "";
		private string fullUrl;
		private bool secure;
		private bool keepAlive;
		private int retries;
		private int timeout = 60;
		private long length;
		private byte[] body;
		private NameValuePair proxy;
		private byte[] response = new byte[0];
		private string error = "";
		private Stream output;

		public ClientEngine(IConnection owner, IConnectionEvents events)
		{
		}

		/// <summary>
		/// Keys are case-insensitive. The values of a response are kept under "Response-" keys in
		/// the same table as the request settings.
		/// </summary>
		private void Set(string key, string value) { values[key] = value; }
		private string Get(string key) { string v; return values.TryGetValue(key, out v) ? v : null; }

		public void lp(string value) { Set("lp", value); }
		public void lF(string value) { Set("lF", value); }
		public void l(string value) { Set("l", value); }
		public void lD(string value) { Set("User-Agent", value); }
		public void lY(string value) { Set("Accept", value); }
		public void XT(string value) { Set("Content-Type", value); }
		public void lC(string value) { Set("Charset", value); }
		public void ll(string value) { Set("Referer", value); }
		public void VD(string value) { Set("Cache-Control", value); }
		public void lV(string value) { Set("Authorization", value); }
		public void p(string value) { Set("HeaderValue", value); }
		public void U(string value) { Set("OutputPath", value); }
		public void Y(string value) { Set("FileName", value); }
		public void B(string value) { Set("MimeType", value); }
		public void VH(bool value) { keepAlive = value; }
		public void lI(int value) { retries = value; }
		public int Th() { return retries; }
		public void lm(int value) { Set("BufferSize", value.ToString()); }
		public void XP(int value) { timeout = value; }
		public void lk(long value) { length = value; }
		public void Hs(bool value) { secure = value; }
		public string Tu() { return host; }
		public void Vt(string value) { host = value; }
		public List<HeaderEntry> TE() { return headers; }
		public UrlParts rK() { return url; }
		public int Tf() { return url.Port; }
		public string Ta() { return url.Method; }
		public byte[] TT() { return body; }
		public void Vw(byte[] value) { body = value; }
		public void Va(NameValuePair value) { proxy = value; }
		public TransferOptions TJ() { return options; }
		public void lB(string value) { fullUrl = value; }
		public string TK() { return error; }
		public byte[] TN() { return response; }
		public string Tp() { return Get("Response-Content-Type"); }
		public string D() { return Get("Response-Content-Encoding"); }
		public string To() { return Get("Response-Location"); }
		public string g(string name) { string v; return responseHeaders.TryGetValue(name, out v) ? v : null; }
		public void k(ConnectionMessage message) { output = message.Stream; }

		public void Xy()
		{
			if (output != null)
				output.Flush();
		}

		/// <summary>Drops the request's settings and the last response.</summary>
		public void B()
		{
			// The URL parts, host, full URL, proxy, timeout and keep-alive stay as they were.
			headers.Clear();
			values.Clear();
			responseHeaders.Clear();
			body = null;
			response = new byte[0];
			error = "";
		}

		/// <summary>A request: kind, then method, URL and body text.</summary>
		public void XQ(Payload payload)
		{
			// Only a non-empty method or URL replaces the earlier one. A null body text keeps the
			// earlier body, while an empty one sends no bytes. The request is sent at once.
			if (payload.Strings.Length > 0 && !string.IsNullOrEmpty(payload.Strings[0]))
				url.Method = payload.Strings[0];
			if (payload.Strings.Length > 1 && !string.IsNullOrEmpty(payload.Strings[1]))
				fullUrl = payload.Strings[1];
			if (payload.Strings.Length > 2 && payload.Strings[2] != null)
				body = Encoding.UTF8.GetBytes(payload.Strings[2]);
			Hl(new ResponseBody());
		}

		private string RequestUrl()
		{
			// A full URL overrides host, port, path and query. A port of 0 or less becomes -1, the
			// scheme's default port.
			if (!string.IsNullOrEmpty(fullUrl))
				return fullUrl;
			UriBuilder builder = new UriBuilder(secure ? "https" : "http", host, url.Port > 0 ? url.Port : -1, url.Path);
			builder.Query = url.Query;
			return builder.Uri.ToString();
		}

		/// <summary>Sends the request and keeps the response (body, headers, error).</summary>
		public void Hl(ResponseBody target)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(RequestUrl());
			request.Method = url.Method;
			request.KeepAlive = keepAlive;
			// Both timeouts are in seconds and converted to milliseconds. The engine's own value
			// wins when positive, else the URL part's: the default 60 becomes 60000.
			request.Timeout = (timeout > 0 ? timeout : url.Timeout) * 1000;
			// A null Proxy makes HttpWebRequest connect directly, bypassing the system default
			// proxy as well.
			request.Proxy = proxy == null ? null : new WebProxy(proxy.Host, proxy.Port);
			// Restricted headers such as User-Agent, Accept, Referer and Content-Type throw when
			// set through the Headers indexer. That is why they go through the request's
			// properties below.
			foreach (HeaderEntry header in headers)
				request.Headers[header.Name] = header.Value;
			if (!string.IsNullOrEmpty(Get("User-Agent")))
				request.UserAgent = Get("User-Agent");
			if (!string.IsNullOrEmpty(Get("Accept")))
				request.Accept = Get("Accept");
			if (!string.IsNullOrEmpty(Get("Referer")))
				request.Referer = Get("Referer");
			if (!string.IsNullOrEmpty(Get("Authorization")))
				request.Headers["Authorization"] = Get("Authorization");
			// HttpWebRequest refuses a request stream for GET, so a body given with GET is never
			// sent.
			if (body != null && url.Method != "GET")
			{
				request.ContentType = Get("Content-Type");
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			HttpWebResponse reply;
			try
			{
				reply = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				// An HTTP error status still carries a response. Its status goes to error, e.g.
				// "404 Not Found", and its body and headers are kept as for a success. Failures
				// without a response, such as name resolution or timeouts, become
				// ConnectionException.
				reply = e.Response as HttpWebResponse;
				if (reply == null)
					throw new ConnectionException(e.Message, e);
				// error is only set here and cleared by B, so a later successful request does not
				// reset it.
				error = (int)reply.StatusCode + " " + reply.StatusDescription;
			}
			using (reply)
			{
				// Response headers add to those of earlier requests until B is called. A repeated
				// name, in any case, takes the latest value.
				foreach (string name in reply.Headers.AllKeys)
					responseHeaders[name] = reply.Headers[name];
				Set("Response-Content-Type", reply.ContentType);
				Set("Response-Content-Encoding", reply.ContentEncoding);
				Set("Response-Location", reply.Headers["Location"]);
				using (Stream stream = reply.GetResponseStream())
					stream.CopyTo(target.Data);
			}
			// The whole body is kept in memory, and a copy goes to the output stream if one was
			// given through k.
			response = target.Data.ToArray();
			if (output != null)
				output.Write(response, 0, response.Length);
		}

		public void Dispose() { }
	}

	/// <summary>Base of ConnectionHandler: whether the session is active (k, l).</summary>
	internal class OptionBase
	{
		protected bool active;

		public bool k() { return active; }
		public void l(bool value) { active = value; }
	}

	/// <summary>The engine of ConnectionWrapper: named values and the data sent, kept until discarded.</summary>
	internal class ConnectionHandler : OptionBase, IDisposable
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<Payload> pending = new List<Payload>();
		private byte[] prefix = new byte[0];
		private string name = "";
		private int limit;
		private int timeout;
		private int retries;
		private int mode;
		private bool keepAlive, flagC, flagW, flagN;
		private int bufferSize;

		public ConnectionHandler(ISession owner, ISessionEvents events)
		{
		}

		public void R(byte[] value) { prefix = value; }
		public void J(int value) { mode = value; }
		public void S(int value) { timeout = value; }
		public void H(bool value) { keepAlive = value; }
		public void U(int value) { bufferSize = value; }
		public void Cm(bool value) { flagC = value; }
		public void Cw(bool value) { flagW = value; }
		public void Xn(bool value) { flagN = value; }
		public void HO(int value) { retries = value; }
		public string XT() { return name; }
		public void XT(string value) { name = value; }
		public int XK() { return limit; }
		public void XK(int value) { limit = value; }

		public void XQ(Payload payload)
		{
			// A limit of 0 or less means no limit. At the limit the item is refused, not added.
			if (limit > 0 && pending.Count >= limit)
				throw new ConnectionException("The limit of " + limit + " pending items is reached.");
			pending.Add(payload);
		}

		public string g(string key) { string v; return values.TryGetValue(key, out v) ? v : null; }
		public void J(string key, string value) { values[key] = value; }

		// What the server-side connections (SocketConnection2) report, kept per connection id:
		// the bytes received and the events (alert, closed, error, failure, text).
		internal readonly Dictionary<string, MemoryStream> Received = new Dictionary<string, MemoryStream>();
		internal readonly List<string> Events = new List<string>();

		private void Event(string connectionId, string text)
		{
			lock (Events)
				Events.Add(connectionId + ": " + text);
		}

		public void F(string connectionId, int code, string message) { Event(connectionId, "alert " + code + " " + message); }
		public void q(string connectionId) { Event(connectionId, "closed"); }
		public void v(string connectionId, int code, string message) { Event(connectionId, "error " + code + " " + message); }
		public void H(string connectionId, int code, string message) { Event(connectionId, "failure " + code + " " + message); }
		public void B(string connectionId, string text) { Event(connectionId, "text " + text); }

		public void N(string connectionId, byte[] data, bool last)
		{
			lock (Received)
			{
				MemoryStream stream;
				// Each connection id gets one stream, and later data is appended to it. The last
				// flag does not change this.
				if (!Received.TryGetValue(connectionId, out stream))
					Received[connectionId] = stream = new MemoryStream();
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// name, value, extra and flags are not kept, only the bytes.
		/// </summary>
		public void N(string connectionId, byte[] data, string name, string value, string extra, bool[] flags) { N(connectionId, data, true); }
		/// <summary>
		/// Ik drops the pending items and the named values. B and Dispose drop only the pending
		/// items.
		/// </summary>
		public void Ik() { pending.Clear(); values.Clear(); }
		public void B() { pending.Clear(); }
		public void Dispose() { pending.Clear(); }
	}

	/// <summary>
	/// The cursor of the handle-based reader over a JSON document (from a URI, p + Cu, or text,
	/// x + CC). Paths are "/json/a/b/[2]" (arrays counted from 1); J moves (absolute, relative,
	/// ".."), S is the current path, a() the children, E the type code (0 object, 1 array, 2
	/// string, 3 number, 4 bool, 5 null).
	/// </summary>
	internal class JsonReaderCore : IDisposable
	{
		private readonly Dictionary<string, object> options = new Dictionary<string, object>();
		private bool strict = true;
		private string text = "";
		private string uri = "";
		private JToken root;
		private string path = "/json";
		private JToken current;

		public JsonReaderCore(IJsonReader owner, IJsonReader events)
		{
		}

		public void g(bool value) { strict = value; }
		public void x(string value) { text = value; }
		public void p(string value) { uri = value; }
		public void a(string value) { options["a"] = value; }
		public void l(string value) { options["l"] = value; }
		public void F(bool value) { options["F"] = value; }
		public void k(bool value) { options["k"] = value; }
		public void t(string value) { options["t"] = value; }
		public void w(string value) { options["w"] = value; }
		public void D(string value) { options["D"] = value; }

		/// <summary>Opens the document at the URI (file path or http(s) URL).</summary>
		public void Cu()
		{
			string source;
			if (uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				using (WebClient client = new WebClient())
				{
					client.Encoding = Encoding.UTF8;
					source = client.DownloadString(uri);
				}
			}
			else
			{
				source = File.ReadAllText(OperationUtils.ToLocalPath(uri));
			}
			Load(source);
		}

		/// <summary>Opens the document from the text.</summary>
		public void CC() { Load(text); }

		private void Load(string source)
		{
			try
			{
				JsonLoadSettings settings = new JsonLoadSettings();
				settings.CommentHandling = strict ? CommentHandling.Ignore : CommentHandling.Ignore;
				using (JsonTextReader reader = new JsonTextReader(new StringReader(source)))
				{
					// Date-like strings stay strings, so M and the children's texts return them as
					// written instead of as reformatted dates.
					reader.DateParseHandling = DateParseHandling.None;
					root = JToken.ReadFrom(reader, settings);
				}
			}
			catch (JsonException e)
			{
				throw new ConnectionException("The JSON document is malformed: " + e.Message, e);
			}
			// The position is reset only after a successful parse. A malformed document throws
			// before root is replaced, leaving the previous document, path and element in place.
			path = "/json";
			current = root;
		}

		/// <summary>
		/// Relative targets start from the steps of the current path, while absolute ones start
		/// empty. A leading "json" is then put in front if it is missing, so "a/b" seen from
		/// "/json/x" resolves to "/json/x/a/b", and "/a" resolves to "/json/a". An absolute path
		/// always takes its first "json" as the root, so a top-level property called json is
		/// reached as "/json/json".
		/// </summary>
		private JToken Resolve(string target, out string resolved)
		{
			if (root == null)
				throw new ConnectionException("No JSON document is open.");
			List<string> steps = new List<string>();
			if (!target.StartsWith("/"))
				steps.AddRange(path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
			foreach (string step in target.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (step == "..")
				{
					// ".." never removes the root step. "/json/.." stays "/json", and extra ".."
					// steps are ignored rather than failing.
					if (steps.Count > 1)
						steps.RemoveAt(steps.Count - 1);
				}
				else if (step != ".")
				{
					steps.Add(step);
				}
			}
			if (steps.Count == 0 || steps[0] != "json")
				steps.Insert(0, "json");
			JToken token = root;
			// The loop starts at 1 to skip the "json" root. It stops once a step misses, so the
			// result is null while resolved still holds the whole requested path.
			for (int i = 1; i < steps.Count && token != null; i++)
			{
				string step = steps[i];
				if (step.StartsWith("[") && step.EndsWith("]"))
				{
					int index;
					JArray array = token as JArray;
					// Array steps count from 1. "[0]", a number past the end, text that is not a
					// number, or "[n]" on a non-array all resolve to null.
					token = array != null && int.TryParse(step.Substring(1, step.Length - 2), out index) && index >= 1 && index <= array.Count ? array[index - 1] : null;
				}
				else
				{
					JObject obj = token as JObject;
					// A missing property gives null. A property holding JSON null is a token of
					// type Null, so ug returns true for it and J moves onto it.
					token = obj == null ? null : obj[step];
				}
			}
			resolved = "/" + string.Join("/", steps.ToArray());
			return token;
		}

		public bool ug(string target)
		{
			string resolved;
			// With no document open this returns false instead of letting Resolve throw.
			return root != null && Resolve(target, out resolved) != null;
		}

		public void J(string target)
		{
			// An empty or null target leaves the position where it is.
			if (string.IsNullOrEmpty(target))
				return;
			string resolved;
			JToken token = Resolve(target, out resolved);
			// On a miss nothing changes: current and path are assigned only after the lookup
			// succeeds.
			if (token == null)
				throw new ConnectionException("The path " + target + " was not found in the JSON document.");
			current = token;
			path = resolved;
		}

		public string S() { return path; }

		public string o()
		{
			// The last step of the path, e.g. "[2]" for "/json/a/[2]", or "json" at the root.
			int slash = path.LastIndexOf('/');
			return path.Substring(slash + 1);
		}

		public int E()
		{
			// A null current element counts as null (5). Every type not listed, strings included,
			// counts as string (2).
			switch (current == null ? JTokenType.Null : current.Type)
			{
				case JTokenType.Object: return 0;
				case JTokenType.Array: return 1;
				case JTokenType.Integer:
				case JTokenType.Float: return 3;
				case JTokenType.Boolean: return 4;
				case JTokenType.Null:
				case JTokenType.Undefined: return 5;
				default: return 2;
			}
		}

		public string M()
		{
			// Strings come back without quotes. Other values come back as compact JSON, e.g. 3 as
			// "3" and an object as {"a":1}. JSON null comes back as null.
			if (current == null || current.Type == JTokenType.Null)
				return null;
			if (current.Type == JTokenType.String)
				return (string)current;
			return current.ToString(Formatting.None);
		}

		/// <summary>The children of the current element: properties by name, array items as "[n]".</summary>
		public ArrayList a()
		{
			ArrayList children = new ArrayList();
			if (current is JObject)
			{
				foreach (JProperty property in ((JObject)current).Properties())
					children.Add(new JsonNode(property.Name, Text(property.Value)));
			}
			else if (current is JArray)
			{
				// Item names count from 1, matching the "[n]" steps J accepts: three items are
				// named "[1]", "[2]" and "[3]".
				int index = 1;
				foreach (JToken item in (JArray)current)
					children.Add(new JsonNode("[" + index++ + "]", Text(item)));
			}
			return children;
		}

		private static string Text(JToken token)
		{
			if (token.Type == JTokenType.Null)
				return null;
			return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
		}

		/// <summary>The value of a child property of the current element.</summary>
		public string g(string name)
		{
			JObject obj = current as JObject;
			JToken value = obj == null ? null : obj[name];
			return value == null ? null : Text(value);
		}

		/// <summary>
		/// A JSON null item gives null text, which Convert.ToInt32 turns into 0. Text such as "1.5"
		/// throws FormatException.
		/// </summary>
		public int uu(int index) { return Convert.ToInt32(ux(index), System.Globalization.CultureInfo.InvariantCulture); }

		public string ux(int index)
		{
			JArray array = current as JArray;
			// Indexes count from 1, like the "[n]" path steps.
			if (array == null || index < 1 || index > array.Count)
				throw new ConnectionException("No item " + index + " at " + path + ".");
			return Text(array[index - 1]);
		}

		public int Cn() { return a().Count; }

		/// <summary>Moves to the next sibling of the current element.</summary>
		public void D()
		{
			// A member of an object has a JProperty as its parent, so its sibling is the next
			// property. An array item's sibling is the next item. The root has neither and throws.
			JToken next = current == null ? null : current.Parent is JProperty ? current.Parent.Next : current.Next;
			if (next == null)
				throw new ConnectionException("No element follows " + path + ".");
			if (next is JProperty)
			{
				J("../" + ((JProperty)next).Name);
			}
			else
			{
				// IndexOf counts from 0 and path steps from 1. A next item at index 2 is reached
				// as "../[3]". Moving through J keeps path and current consistent.
				int index = ((JArray)next.Parent).IndexOf(next) + 1;
				J("../[" + index + "]");
			}
		}

		public void Dispose()
		{
			// After this, every move throws "No JSON document is open." and ug returns false.
			root = null;
			current = null;
		}
	}

	/// <summary>Closes the HTTP connections kept for a connection id (there are none kept: each request opens its own).</summary>
	internal static class ConnectionHelper
	{
		public static void l(string connectionId)
		{
			CommandBase.O.CloseConnection(connectionId);
		}
	}
}
