/*
 * Wraps several engine objects (an HTTP engine, a client engine, a connection handler and a JSON
 * reader core) behind thin classes, and adds an abstract HTTP request base that holds request
 * settings. Each wrapper builds its engine in the constructor, passing itself twice so the engine
 * can call back into it. The constructor then writes a set of starting values. Setters and actions
 * forward to the engine and rethrow any ConnectionException as a ClientException. Callback methods
 * forward to an optional listener held in the field named former. The request base keeps plain
 * fields that a subclass's Prepare works from once a verb method has set Verb and possibly Url.
 */
using System;
using System.IO;

namespace JsonOperations
{
	/// <summary>
	/// Byte-oriented session over HttpEngine; writes go out as Payload objects, reads come back
	/// through the object returned by impl.I(), and engine events pass through the Relay overloads
	/// to the optional handler.
	/// </summary>
	internal class ClientSession : S, System.IDisposable
	{
		public ClientSession() : this(null)
		{
		}

		private HttpEngine impl = null;
		private RequestHandler former = null;

		public ClientSession(RequestHandler former)
		{
			// Stored before the engine exists, so events raised while the engine is being set up
			// can already reach the handler.
			this.former = former;
			try
			{
				// The session passes itself for both engine arguments, so one object serves as the
				// engine's owner and as its callback target.
				impl = new HttpEngine(this, this);
				impl.Y(ByteUtilities.iT("MY"));
				impl.E("");
				impl.B(0);
			}
			catch (ConnectionException)
			{
			}
		}

		/// <summary>
		/// Setting impl to null after disposing makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (impl != null)
			{
				impl.Dispose();
				impl = null;
			}
		}

		public void WriteString(string text)
		{
			// Engine failures come back to callers as ClientException with the original as inner
			// exception; the read methods below have no such wrapper, so their exceptions pass
			// through as they are.
			try
			{
				impl.t(new Payload(text));
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void WriteBytes(byte[] data)
		{
			try
			{
				// Array.Clone gives the Payload its own copy of the bytes, so changes the caller
				// makes to its array after this call do not reach it; a null array is passed on as
				// null.
				impl.t(new Payload(data != null ? (byte[])data.Clone() : null));
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Each read calls impl.I() again and takes one view of its result: U() for bytes, fI() for
		/// text, fd() for a line and fB() for status.
		/// </summary>
		public byte[] ReadBytes()
		{
			return impl.I().U();
		}

		public string ReadText()
		{
			return impl.I().fI();
		}

		public string ReadLine()
		{
			return impl.I().fd();
		}

		public string ReadStatus()
		{
			return impl.I().fB();
		}

		/// <summary>
		/// Every Relay overload forwards to the matching handler method only when a handler was
		/// given; with no handler the event is dropped.
		/// </summary>
		public virtual void Relay(byte[] data, string first, string second, string third, int start, int count)
		{
			if (former != null)
			{
				former.W(data, first, second, third, start, count);
			}
		}

		public virtual void Relay(byte[] data, string first, string second, string third, bool flag)
		{
			if (former != null)
			{
				former.U(data, first, second, third, flag);
			}
		}

		public virtual void Relay(int code, string text)
		{
			if (former != null)
			{
				former.q(code, text);
			}
		}

		public virtual void Relay(string first, int number, string second, int count)
		{
			if (former != null)
			{
				former.s(first, number, second, count);
			}
		}

		public virtual void Relay(string text)
		{
			if (former != null)
			{
				former.Y(text);
			}
		}
	}

	/// <summary>
	/// Adds nothing to ClientSession beyond the two constructors, which pass the handler straight
	/// through.
	/// </summary>
	internal class DefaultClientSession : ClientSession
	{
		public DefaultClientSession() : this(null)
		{
		}

		public DefaultClientSession(RequestHandler former) : base(former)
		{
		}
	}

	/// <summary>
	/// Request-level wrapper over ClientEngine: setters configure host, port, path, headers, body
	/// and proxy; Connect, SendRequest and Flush act; getters read results; the Notify overloads
	/// pass engine events to the listener.
	/// </summary>
	internal class MessageWrapper : IConnection, IConnectionEvents, System.IDisposable
	{
		public MessageWrapper() : this(null)
		{
		}

		private ClientEngine impl = null;
		private ConnectionListener former = null;

		public MessageWrapper(ConnectionListener listener)
		{
			// Like the other wrappers, the listener is in place before the engine is created so
			// setup-time callbacks can reach it.
			former = listener;
			try
			{
				impl = new ClientEngine(this, this);
				impl.lp("");
				// These starting values line up with the setters below: keep-alive off (VH), retry
				// count 0 (lI), buffer size 0 (lm), protocol, referrer, cache control and
				// authorization empty, length 0 and a timeout of 60 seconds (XP).
				impl.VH(false);
				impl.lF("");
				impl.lI(0);
				impl.lm(0);
				((ClientBase)impl).t("");
				impl.ll("");
				impl.l("");
				impl.XP(60);
				impl.lk(0L);
				impl.VD("");
				impl.lV("");
			}
			catch (ConnectionException)
			{
			}
		}

		public void Dispose()
		{
			if (impl != null)
			{
				impl.Dispose();
				impl = null;
			}
		}

		/// <summary>
		/// Replaces the listener at any time; later Notify calls go to the new one, and passing
		/// null silences them.
		/// </summary>
		public void SetListener(ConnectionListener listener)
		{
			this.former = listener;
		}

		public void SetKeepAlive(bool value)
		{
			// Every setter and action in this class follows this shape: forward to impl and turn a
			// ConnectionException into a ClientException.
			try
			{
				impl.VH(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int GetRetryCount()
		{
			return impl.Th();
		}

		public void SetRetryCount(int value)
		{
			try
			{
				impl.lI(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetSecure(bool value)
		{
			try
			{
				impl.Hs(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetHost()
		{
			return impl.Tu();
		}

		public void SetHost(string value)
		{
			try
			{
				impl.Vt(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void AddHeader(string name, string value)
		{
			// Adds straight to the engine's header collection from TE(), with no exception
			// translation; what happens to repeated names is up to that collection.
			impl.TE().Add(new HeaderEntry(name, value));
		}

		public void Connect()
		{
			try
			{
				// A fresh ResponseBody is handed to the engine on every Connect call.
				impl.Hl(new ResponseBody());
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetPort(int value)
		{
			try
			{
				// Port, path, query, timeout and method all go to the object returned by
				// impl.rK(), while most other settings go to the engine itself.
				impl.rK().l(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetPath(string value)
		{
			try
			{
				impl.rK().D(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetQuery(string value)
		{
			try
			{
				impl.rK().t(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetTimeout(int value)
		{
			try
			{
				impl.rK().F(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetMethod(string value)
		{
			try
			{
				impl.rK().M(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int GetPort()
		{
			return impl.Tf();
		}

		public void SetBufferSize(int value)
		{
			try
			{
				impl.lm(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetUserAgent(string value)
		{
			try
			{
				impl.lD(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetAccept(string value)
		{
			try
			{
				impl.lY(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetProtocol(string value)
		{
			try
			{
				((ClientBase)impl).t(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetContentType(string value)
		{
			try
			{
				impl.XT(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetCharset(string value)
		{
			try
			{
				impl.lC(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetMethod()
		{
			return impl.Ta();
		}

		public void SetReferrer(string value)
		{
			try
			{
				impl.ll(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public byte[] GetBody()
		{
			return impl.TT();
		}

		public void SetBody(byte[] value)
		{
			try
			{
				impl.Vw(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetProxy(string host, int port)
		{
			try
			{
				impl.Va(new NameValuePair(host, port));
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetMaxLength(int value)
		{
			try
			{
				// Maximum length, compression and the three parameter setters all go to the object
				// from impl.TJ().
				impl.TJ().R(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetAllowCompression(bool value)
		{
			try
			{
				impl.TJ().N(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetParameter(string value)
		{
			try
			{
				impl.TJ().Y(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetIntParameter(int value)
		{
			try
			{
				impl.TJ().c(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetStringParameter(string value)
		{
			try
			{
				impl.TJ().q(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetUrl(string value)
		{
			try
			{
				impl.lB(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SendRequest(int kind, string first, string second, string third)
		{
			try
			{
				// The kind and the three strings are packed into one Payload and handed to
				// impl.XQ.
				impl.XQ(new Payload(kind, first, second, third));
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetErrorMessage()
		{
			return impl.TK();
		}

		public void SetTimeoutSeconds(int value)
		{
			try
			{
				// Same engine setting the constructor sets to 60.
				impl.XP(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public byte[] GetResponseBody()
		{
			return impl.TN();
		}

		public void SetLength(long value)
		{
			try
			{
				impl.lk(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetContentType()
		{
			return impl.Tp();
		}

		public string GetEncoding()
		{
			return impl.D();
		}

		public void SetCacheControl(string value)
		{
			try
			{
				impl.VD(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetLocation()
		{
			return impl.To();
		}

		public void SetAuthorization(string value)
		{
			try
			{
				impl.lV(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetHeader(string name)
		{
			try
			{
				return impl.g(name);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetHeaderValue(string value)
		{
			try
			{
				impl.p(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetOutputPath(string value)
		{
			try
			{
				impl.U(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Flush()
		{
			try
			{
				impl.Xy();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetFileName(string value)
		{
			try
			{
				impl.Y(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetMimeType(string value)
		{
			try
			{
				impl.B(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Reset()
		{
			try
			{
				impl.B();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetStream(Stream stream)
		{
			try
			{
				// The Stream is cast to ConnectionMessage outside the exception translation, so
				// any other stream type fails with InvalidCastException rather than
				// ClientException.
				impl.k((ConnectionMessage)stream);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Each Notify overload below forwards to one listener method and does nothing when no
		/// listener is set; the numbered names only separate overloads whose parameter lists would
		/// otherwise clash.
		/// </summary>
		public virtual void Notify2(int code, string text)
		{
			if (former != null)
			{
				former.P(code, text);
			}
		}

		public virtual void Notify2(string first, int code, string second)
		{
			if (former != null)
			{
				former.P(first, code, second);
			}
		}

		public virtual void Notify(int code, string text)
		{
			if (former != null)
			{
				former.d(code, text);
			}
		}

		public virtual void Notify(int code)
		{
			if (former != null)
			{
				former.s(code);
			}
		}

		public virtual void Notify3(int code, string text)
		{
			if (former != null)
			{
				former.s(code, text);
			}
		}

		public virtual void Notify(string first, string second)
		{
			if (former != null)
			{
				former.X(first, second);
			}
		}

		public virtual void Notify(int code, string first, string second)
		{
			if (former != null)
			{
				former.d(code, first, second);
			}
		}

		public virtual void Notify(string text, bool[] flags)
		{
			if (former != null)
			{
				former.m(text, flags);
			}
		}

		public virtual void Notify(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (former != null)
			{
				former.h(first, second, third, fourth, fifth, flag);
			}
		}

		public virtual void Notify(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (former != null)
			{
				former.b(data, first, second, third, flags);
			}
		}

		public virtual void Notify(string text)
		{
			if (former != null)
			{
				former.X(text);
			}
		}

		public virtual void Notify2(int code)
		{
			if (former != null)
			{
				former.m(code);
			}
		}

		public virtual void Notify(string first, int code, string second)
		{
			if (former != null)
			{
				former.s(first, code, second);
			}
		}

		public virtual void Notify(int code, long position, int count, byte[] data)
		{
			if (former != null)
			{
				former.b(code, position, count, data);
			}
		}
	}

	/// <summary>
	/// Adds no members; its constructor hands options to the base constructor as the listener.
	/// </summary>
	internal class DefaultMessageWrapper : MessageWrapper
	{
		public DefaultMessageWrapper() : this(null)
		{
		}

		public DefaultMessageWrapper(RequestOptions options) : base(options)
		{
		}
	}

	/// <summary>
	/// Session-level wrapper over ConnectionHandler with timeout, keep-alive, name, limit, retries
	/// and named values, plus send, discard and flush actions and event forwarding.
	/// </summary>
	internal class ConnectionWrapper : ISession, ISessionEvents, System.IDisposable
	{
		public ConnectionWrapper() : this(null)
		{
		}

		private ConnectionHandler impl = null;
		private SessionListener former = null;

		public ConnectionWrapper(SessionListener listener)
		{
			former = listener;
			try
			{
				impl = new ConnectionHandler(this, this);
				// Starting values match the setters below: timeout 2048 (S), keep-alive off (H),
				// limit 0 (XK) and 3 retries (HO); the handler also starts with an empty byte
				// array from R.
				impl.R(new byte[0]);
				impl.J(0);
				impl.S(2048);
				impl.H(false);
				impl.U(0);
				impl.Cm(false);
				impl.Cw(true);
				impl.XK(0);
				impl.Xn(false);
				impl.HO(3);
			}
			catch (ConnectionException)
			{
			}
		}

		public void Dispose()
		{
			if (impl != null)
			{
				impl.Dispose();
				impl = null;
			}
		}

		public void SetTimeout(int value)
		{
			try
			{
				impl.S(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetKeepAlive(bool value)
		{
			try
			{
				impl.H(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public bool IsConnected()
		{
			// IsConnected and SetActive cast to OptionBase to reach the k and l members declared
			// there.
			return ((OptionBase)impl).k();
		}

		public void SetActive(bool value)
		{
			try
			{
				((OptionBase)impl).l(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetName()
		{
			return impl.XT();
		}

		public void SetName(string value)
		{
			try
			{
				impl.XT(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int GetLimit()
		{
			return impl.XK();
		}

		public void SetLimit(int value)
		{
			try
			{
				impl.XK(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SendData(int kind, byte[] data, string first, string second)
		{
			try
			{
				// The data array is copied before packing, as in ClientSession.WriteBytes, so
				// later caller edits don't reach the Payload; null stays null.
				impl.XQ(new Payload(kind, data != null ? (byte[])data.Clone() : null, first, second));
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetRetries(int value)
		{
			try
			{
				impl.HO(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetValue(string name)
		{
			try
			{
				return impl.g(name);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Discard()
		{
			try
			{
				impl.Ik();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetValue(string name, string value)
		{
			try
			{
				// Named value write; GetValue reads through impl.g(name), both with exception
				// translation.
				impl.J(name, value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Flush()
		{
			try
			{
				impl.B();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Event forwarders to the session listener, skipped when it is null.
		/// </summary>
		public virtual void Notify3(string first, int code, string second)
		{
			if (former != null)
			{
				former.X(first, code, second);
			}
		}

		public virtual void Notify(string text, int code, bool[] flags)
		{
			if (former != null)
			{
				former.m(text, code, flags);
			}
		}

		public virtual void Notify(string text, byte[] data, bool flag)
		{
			if (former != null)
			{
				former.L(text, data, flag);
			}
		}

		public virtual void Notify2(string first, int code, string second)
		{
			if (former != null)
			{
				former.n(first, code, second);
			}
		}

		public virtual void Notify(string first, int code, string second)
		{
			if (former != null)
			{
				former.Q(first, code, second);
			}
		}

		public virtual void Notify(string text)
		{
			if (former != null)
			{
				former.L(text);
			}
		}

		public virtual void Notify(string text, byte[] data, string first, string second, string third, bool[] flags)
		{
			if (former != null)
			{
				former.W(text, data, first, second, third, flags);
			}
		}

		public virtual void Notify(string first, string second)
		{
			if (former != null)
			{
				former.L(first, second);
			}
		}
	}

	/// <summary>
	/// Adds no members; its constructor passes options to the base as the listener.
	/// </summary>
	internal class DefaultConnectionWrapper : ConnectionWrapper
	{
		public DefaultConnectionWrapper() : this(null)
		{
		}

		public DefaultConnectionWrapper(SessionOptions options) : base(options)
		{
		}
	}

	/// <summary>
	/// JSON reader wrapper over JsonReaderCore: settings and source are written in, then MoveNext,
	/// Advance and Skip step through the input while the getters read the current item, its depth
	/// and the list of name/value nodes.
	/// </summary>
	internal class JsonReaderWrapper : IJsonReader, System.IDisposable
	{
		public JsonReaderWrapper() : this(null)
		{
		}

		private JsonReaderCore impl = null;
		private ReaderOptions former = null;

		public JsonReaderWrapper(ReaderOptions options)
		{
			former = options;
			try
			{
				impl = new JsonReaderCore(this, this);
				// Starting values line up with the setters: strict on (g), key, value and source
				// empty (x, p, J).
				impl.g(true);
				impl.x("");
				impl.p("");
				impl.a("");
				impl.l("");
				impl.F(false);
				impl.k(true);
				impl.t("");
				impl.w("");
				impl.J("");
				impl.D("");
			}
			catch (ConnectionException)
			{
			}
		}

		public void Dispose()
		{
			if (impl != null)
			{
				impl.Dispose();
				impl = null;
			}
		}

		public void SetStrict(bool value)
		{
			try
			{
				impl.g(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetKey(string value)
		{
			try
			{
				impl.x(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void SetValue(string value)
		{
			try
			{
				impl.p(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int GetCount()
		{
			// GetCount and the two item getters all read the list from impl.a(); the item getters
			// cast each element to JsonNode and take its name (B) or value (k).
			return impl.a().Count;
		}

		public string GetItemName(int index)
		{
			return ((JsonNode)impl.a()[index]).B();
		}

		public string GetItemValue(int index)
		{
			return ((JsonNode)impl.a()[index]).k();
		}

		public string GetCurrent()
		{
			return impl.o();
		}

		public int GetDepth()
		{
			return impl.E();
		}

		/// <summary>
		/// Maps the integer from impl.E(), the same value GetDepth returns, onto a type name: for
		/// example 2 gives "STRING" and 5 gives "NULL".
		/// </summary>
		public string GetTokenType()
		{
			try
			{
				int type = GetDepth();
				switch (type)
				{
					case 0: return "OBJECT";
					case 1: return "ARRAY";
					case 2: return "STRING";
					case 3: return "NUMBER";
					case 4: return "BOOL";
					case 5: return "NULL";
					default:
						// An unmapped value such as 7 throws "The Enum value '7' is invalid.",
						// which the catch below turns into a ClientException.
						throw new ConnectionException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetStringValue()
		{
			return impl.S();
		}

		public void SetSource(string value)
		{
			try
			{
				impl.J(value);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string GetRaw()
		{
			return impl.M();
		}

		public string Lookup(string name)
		{
			try
			{
				return impl.g(name);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Skip()
		{
			try
			{
				impl.CC();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int ReadInt(int index)
		{
			try
			{
				return impl.uu(index);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public string ReadString(int index)
		{
			try
			{
				return impl.ux(index);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public int ReadNumber()
		{
			try
			{
				return impl.Cn();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public bool HasKey(string name)
		{
			try
			{
				return impl.ug(name);
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void MoveNext()
		{
			try
			{
				impl.Cu();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		public void Advance()
		{
			try
			{
				impl.D();
			}
			catch (ConnectionException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reader events forward to the options object held in former when it is set.
		/// </summary>
		public virtual void Notify5(string text)
		{
			if (former != null)
			{
				former.n(text);
			}
		}

		public virtual void Notify3(string text)
		{
			if (former != null)
			{
				former.Q(text);
			}
		}

		public virtual void Notify(int code, string text)
		{
			if (former != null)
			{
				former.n(code, text);
			}
		}

		public virtual void Notify(string text)
		{
			if (former != null)
			{
				former.T(text);
			}
		}

		public virtual void Notify4(string text)
		{
			if (former != null)
			{
				former.K(text);
			}
		}

		public virtual void Notify2(string text)
		{
			if (former != null)
			{
				former.u(text);
			}
		}
	}

	/// <summary>
	/// Adds ResetTo on top of the base reader wrapper.
	/// </summary>
	internal class DefaultJsonReaderWrapper : JsonReaderWrapper
	{
		public DefaultJsonReaderWrapper() : this(null)
		{
		}

		public DefaultJsonReaderWrapper(ReaderOptionsBase options) : base(options)
		{
		}

		public void ResetTo(string key)
		{
			// The key is set first so the MoveNext that follows works from the new key; either
			// step may throw ClientException.
			this.SetKey(key);
			MoveNext();
		}
	}

	/// <summary>
	/// Command that describes one required input, connectionid, and on Execute passes its value
	/// from the context to ConnectionHelper.l.
	/// </summary>
	internal class CloseConnectionsCommand : ICommand
	{
		public string Describe()
		{
			// Info markup that declares the command and its required connectionid input; Execute
			// reads the same name.
			return "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
		}

		public void Execute(ICommandContext context)
		{
			ConnectionHelper.l(context.PO("connectionid"));
		}

		public CloseConnectionsCommand()
		{
		}
	}

	/// <summary>
	/// Base for HTTP requests: it keeps the request state in fields, and subclasses supply Prepare
	/// and the response getters.
	/// </summary>
	internal abstract class HttpRequestBase : RequestBase
	{
		protected internal ICommandContext Context;
		/// <summary>
		/// Subclass hook that each verb method calls after it has set Verb and, for the URL forms,
		/// Url.
		/// </summary>
		protected internal abstract void Prepare();
		public abstract void SetParameter(string name, string value);
		public abstract string GetResponseText();
		public abstract string GetResponseType();
		public abstract int GetStatusCode();
		public abstract string GetResponseUrl();
		public abstract string GetErrorText();
		public abstract byte[] GetResponseBytes();
		public abstract Stream GetResponseStream();

		protected internal string Url = null;
		protected internal ObjectDictionary Headers = new ObjectDictionary();
		protected internal string[] AcceptTypes = null;
		protected internal string[] Languages = null;
		protected internal string[] Encodings = null;
		protected internal string Origin = null;
		protected internal string Scheme = null;
		protected internal string AcceptLanguage = "";
		protected internal string Token = "";
		protected internal string Realm = "";
		protected internal string Salt = "";
		protected internal string Boundary = null;
		protected internal string Verbose = "false";
		/// <summary>
		/// -1 is the starting value for both ErrorCode and Priority until a setter changes them.
		/// </summary>
		protected internal int ErrorCode = -1;
		protected internal string Action = null;
		protected internal string UserAgent = null;
		protected internal string Filename = null;
		protected internal string Proxy = null;
		protected internal string CompressionMode = "auto";
		protected internal string CacheControl = null;
		protected internal int Priority = -1;
		protected internal string Body = null;
		protected internal string Certificate = null;
		protected internal string IfNoneMatch = null;
		protected internal ObjectDictionary Cookies = new ObjectDictionary();
		/// <summary>
		/// Default timeout of 60, the same number MessageWrapper gives its engine at start.
		/// </summary>
		protected internal int Timeout = 60;
		protected internal string Location = null;
		protected internal string FilePath = null;
		protected internal string Query = null;
		protected internal string Verb = null;
		protected internal string Endpoint = null;
		protected internal byte[] Payload = null;
		protected internal bool Follow = true;
		protected internal ObjectDictionary FormFields = new ObjectDictionary();
		protected internal ObjectDictionary QueryParameters = new ObjectDictionary();
		protected internal byte[] ResponseData = new byte[0];
		protected internal byte[] RequestData = new byte[0];
		protected internal ObjectDictionary FormData = new ObjectDictionary();
		protected internal string Scope = null;
		protected internal byte[] Content = null;
		protected internal string ProtocolVersion = "1.1";
		/// <summary>
		/// Starting values: request kind "URL", protocol version "1.1", keep-alive on, text
		/// encoding "utf-8", one retry, follow on, compression "auto".
		/// </summary>
		protected internal string Kind = "URL";
		protected internal string Domain = null;
		protected internal bool KeepAlive = true;
		protected internal string TextEncoding = "utf-8";
		protected internal string Issuer = null;
		protected internal string Hostname = "";
		protected internal string Protocol = "";
		protected internal string Cipher = null;
		protected internal RequestOptions ConnectionPool = null;
		protected internal string Digest = null;
		protected internal int Retries = 1;
		protected internal string Subject = null;
		protected internal string Checksum = null;
		protected internal bool Streaming = false;

		public HttpRequestBase()
		{
		}

		/// <summary>
		/// Builds key=value pairs from the dictionary, each value passed through OperationUtils.Oh;
		/// the &amp; separator goes in only when builder.D() is above zero.
		/// </summary>
		protected internal string BuildQueryString(ObjectDictionary values)
		{
			PathBuilder builder = new PathBuilder();
			KeyEnumerator keys = values.R();
			// Keys come in the order the dictionary's enumerator gives them.
			while (keys.db())
			{
				string key = (string)keys.de();
				if (builder.D() > 0)
				{
					builder.dX("&");
				}
				builder.dX(key);
				builder.dX("=");
				builder.dX(OperationUtils.Oh((string)values.q(key)));
			}
			return builder.ToString();
		}

		public void AddFormData(string name, string value)
		{
			FormData.Y(name, value);
		}

		public void SetConnectionPool(RequestOptions pool)
		{
			ConnectionPool = pool;
		}

		public void AddHeader(string name, string value)
		{
			Headers.Y(name, value);
		}

		/// <summary>
		/// Every verb method works the same way: set Verb (and Url in the URL forms), run Prepare,
		/// then return GetErrorText, so the result reflects what Prepare left behind.
		/// </summary>
		public string Get()
		{
			this.Verb = "get";
			Prepare();
			return this.GetErrorText();
		}

		public string GetWithUrl(string url)
		{
			this.Url = url;
			this.Verb = "get";
			Prepare();
			return this.GetErrorText();
		}

		public string Post()
		{
			this.Verb = "post";
			Prepare();
			return this.GetErrorText();
		}

		public string PostTo(string url)
		{
			this.Url = url;
			this.Verb = "post";
			Prepare();
			return this.GetErrorText();
		}

		public string Put()
		{
			this.Verb = "put";
			Prepare();
			return this.GetErrorText();
		}

		public string PutTo(string url)
		{
			this.Url = url;
			this.Verb = "put";
			Prepare();
			return this.GetErrorText();
		}

		public string Delete()
		{
			this.Verb = "delete";
			Prepare();
			return this.GetErrorText();
		}

		public string DeleteFrom(string url)
		{
			this.Url = url;
			this.Verb = "delete";
			Prepare();
			return this.GetErrorText();
		}

		public string Head()
		{
			this.Verb = "head";
			Prepare();
			return this.GetErrorText();
		}

		public string HeadOf(string url)
		{
			this.Url = url;
			this.Verb = "head";
			Prepare();
			return this.GetErrorText();
		}

		public string Upload(string url)
		{
			this.Url = url;
			// Upload always takes a URL and sets the verb "upload".
			this.Verb = "upload";
			Prepare();
			return this.GetErrorText();
		}

		/// <summary>
		/// Clears headers, accept types, languages, cookies, file path and form data; URL, verb,
		/// timeout and other settings keep their values.
		/// </summary>
		public void Reset()
		{
			Headers = new ObjectDictionary();
			AcceptTypes = null;
			Languages = null;
			Cookies = new ObjectDictionary();
			this.FilePath = null;
			FormData = new ObjectDictionary();
		}

		public ObjectDictionary GetFormFields()
		{
			return FormFields;
		}

		public ObjectDictionary GetQueryParameters()
		{
			return QueryParameters;
		}

		public string GetHostname()
		{
			return Hostname;
		}

		public string GetProtocol()
		{
			return Protocol;
		}

		public string GetProtocolVersion()
		{
			return ProtocolVersion;
		}

		/// <summary>
		/// null and "1.1" give "1.1"; "1.0" and "1" give "1.0"; anything else, such as "2", throws
		/// ReaderException and leaves the old value.
		/// </summary>
		public void SetProtocolVersion(string version)
		{
			if (version == null)
			{
				ProtocolVersion = "1.1";
			}
			else if (version.Equals("1.0") || version.Equals("1"))
			{
				ProtocolVersion = "1.0";
			}
			else if (version.Equals("1.1"))
			{
				ProtocolVersion = "1.1";
			}
			else
			{
				throw new ReaderException("Unknown HTTP Protocol version: " + version);
			}
		}

		public string GetUrl()
		{
			return this.Url;
		}

		public void SetUrl(string url)
		{
			this.Url = url;
		}

		public void SetHeaders(ObjectDictionary headers)
		{
			Headers = headers;
		}

		public ObjectDictionary GetHeaders()
		{
			return Headers;
		}

		public string GetOrigin()
		{
			return Origin;
		}

		public void SetOrigin(string value)
		{
			Origin = value;
		}

		public string GetScheme()
		{
			return Scheme;
		}

		public void SetScheme(string value)
		{
			Scheme = value;
		}

		public string GetAcceptLanguage()
		{
			return AcceptLanguage;
		}

		public void SetAcceptLanguage(string value)
		{
			AcceptLanguage = value;
		}

		public string GetBoundary()
		{
			return Boundary;
		}

		public void SetBoundary(string value)
		{
			Boundary = value;
		}

		public void SetErrorCode(int value)
		{
			ErrorCode = value;
		}

		public int GetErrorCode()
		{
			return ErrorCode;
		}

		public void SetAction(string value)
		{
			this.Action = value;
		}

		public string GetAction()
		{
			return this.Action;
		}

		public void SetUserAgent(string value)
		{
			UserAgent = value;
		}

		public string GetUserAgent()
		{
			return UserAgent;
		}

		public void SetFilename(string value)
		{
			this.Filename = value;
		}

		public string GetFilename()
		{
			return this.Filename;
		}

		public void SetProxy(string value)
		{
			Proxy = value;
		}

		public string GetProxy()
		{
			return Proxy;
		}

		public void SetCompressionMode(string value)
		{
			CompressionMode = value;
		}

		public string GetCompressionMode()
		{
			return CompressionMode;
		}

		public void SetCacheControl(string value)
		{
			CacheControl = value;
		}

		public string GetCacheControl()
		{
			return CacheControl;
		}

		public void SetPriority(int value)
		{
			Priority = value;
		}

		public int GetPriority()
		{
			return Priority;
		}

		public void SetBody(string value)
		{
			Body = value;
		}

		public string GetBody()
		{
			return Body;
		}

		public void SetCertificate(string value)
		{
			Certificate = value;
		}

		public string GetCertificate()
		{
			return Certificate;
		}

		public string GetIfNoneMatch()
		{
			return IfNoneMatch;
		}

		public void SetIfNoneMatch(string value)
		{
			IfNoneMatch = value;
		}

		public ObjectDictionary GetCookies()
		{
			return Cookies;
		}

		/// <summary>
		/// Replaces the dictionary object itself, so AddCookie then adds to the caller's
		/// dictionary.
		/// </summary>
		public void SetCookies(ObjectDictionary cookies)
		{
			Cookies = cookies;
		}

		public void AddCookie(string name, string value)
		{
			Cookies.Y(name, value);
		}

		public int GetTimeout()
		{
			return Timeout;
		}

		public void SetTimeout(int value)
		{
			Timeout = value;
		}

		public string GetLocation()
		{
			return Location;
		}

		public string GetPath()
		{
			return this.FilePath;
		}

		/// <summary>
		/// Same rules as SetPath.
		/// </summary>
		public void SetFilePath(string path)
		{
			this.SetPath(path);
		}

		/// <summary>
		/// When no file path is set (null or empty) and FormData.J() is above zero, returns the
		/// form data built as a query string; otherwise returns FilePath, which may be null.
		/// </summary>
		public string GetPathOrQuery()
		{
			if ((this.FilePath == null || this.FilePath.Equals("")) && FormData.J() > 0)
			{
				return BuildQueryString(FormData);
			}
			return this.FilePath;
		}

		/// <summary>
		/// Does nothing when OperationUtils.Op(path) is true, so the old FilePath stays.
		/// </summary>
		public void SetPath(string path)
		{
			if (!OperationUtils.Op(path))
			{
				if (path.StartsWith("file://"))
				{
					this.FilePath = OperationUtils.R(PathHelper.c(path, "file://".Length));
				}
				else
				{
					this.FilePath = path;
				}
			}
		}

		public void SetQuery(string value)
		{
			Query = value;
		}

		public string GetQuery()
		{
			return Query;
		}

		public bool GetFollow()
		{
			return Follow;
		}

		public void SetFollow(bool value)
		{
			Follow = value;
		}

		public string GetIssuer()
		{
			return Issuer;
		}

		public void SetIssuer(string value)
		{
			Issuer = value;
		}
	}
}
