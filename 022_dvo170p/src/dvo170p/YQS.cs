/*
 * Fetches content from a local file, an HTTP request or the text input and hands it to M as
 * strings through k, then signals the end through c. T picks the source. A uri that parses with a
 * host and has no file or UNC prefix is sent through Ph, with optional form parameters and an
 * OAuth header. Any other uri is read from disk, and with no uri the text input is used. A chooses
 * streaming: chunks of a local file, or bytes given to the v callback, are forwarded as they
 * arrive, while otherwise the whole content is read once and transformed according to X. Errors
 * raised by M are kept in i rather than thrown, and L sets aborted, which stops the read loop and
 * swallows request failures.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace dvo170p
{
	// Gets data from the specified URI and passes it to the child as a text block.
	internal class YQS: Po , PY
	{
		/// <summary>
		/// Receiver of all output: k passes each string to M.R and c calls M.A, and both skip the
		/// call when M is null.
		/// </summary>
		internal YA M;
		
		// Path separator used in XPaths.
		public static string boy = "/";
	
		
      	// Generic HTTP Options
      	public static string boz = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";
      
		
		
      	// OAuth Options
      	public static string bpa = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/><input name='token' desc='The access token for OAuth.'/><input name='token_secret' desc='The access token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/><input name='other_options' desc='Other options to control the behavior of OAuth.'/>";
	

		
		/// <summary>
		/// Created anew for each remote request in T, and kept so that L can call bpb.u on it to
		/// stop a request in progress.
		/// </summary>
		protected internal Ph bpb = null;  //http resource
		/// <summary>
		/// Byte accumulator for the v callback, which feeds it the received bytes with T and
		/// forwards whatever bpc.q returns.
		/// </summary>
		protected internal IS bpc = new IS();
		/// <summary>
		/// Holds the last IM caught in k or c, or the Ib wrapped in v, so a failure in M does not
		/// stop the read loop or the request.
		/// </summary>
		protected internal IM i = null;
		/// <summary>
		/// Set only by L; it ends the chunk loop, makes v ignore further bytes and turns a request
		/// exception into a silent return.
		/// </summary>
		private bool aborted = false;

		/// <summary>
		/// True streams content in pieces (local chunks, or the v and d callbacks); false reads
		/// everything first and pushes it once.
		/// </summary>
		protected internal bool A = true;
		/// <summary>
		/// Output transform: "BASE64", "HTML" and "XML" each run a different oU method on the text,
		/// and "NONE" or any other value passes it unchanged.
		/// </summary>
		protected internal String X = "NONE";

		public static string w = "pxml";
		public static string y = "<ns name=http://www.melmetro.com/ns?XmlOps/v2/>";

		/// <summary>
		/// Input descriptors for T's parameters, in the same markup as boz and bpa.
		/// </summary>
		public static string q = "<input name=filelocation desc='The absolute path of the XML resource.  Used when URI is set to a relative path.'/>";
		public static string F = "<input name=uri desc='The URI of the XML resource to retrieve and parse.'/>";
		public static string I = "<input name=text desc='XML text.'/>";
		public static string B = "<input name=charset desc='The charset to use when reading the data.'/>";
		

		// Extract data from the XML.
		protected internal void T(PvS b)
		{
			string fileLocation = b.lJ("filelocation");
			string uri = b.lJ("uri");
			string text = b.lJ("text");
			string charset = b.lJ("charset");
			string method = b.lJ("method");

			// Upper-casing lets the GET, DELETE, POST and PUT comparisons below match any case the
			// caller used.
			if (oU.Pd(method) == false)
			{
				method = method.ToUpper();
			}

			string version = b.lJ("version");

			// Both inputs are tested with oU.Pd, and when it holds for both there is nothing to
			// read, so T fails before any I/O.
			if (oU.Pd(uri) && oU.Pd(text))
			{
				throw new Ib("The uri or text attribute must be specified.");
			}
			bool isLocal = false;

			if (oU.Pd(uri) == false)
			{
				try
				{
					System.Uri parsedUri = new System.Uri(uri);
					string host = parsedUri.Host;
					if (oU.Pd(host) || uri.StartsWith("file:") || uri.StartsWith("//") || uri.StartsWith("\\\\"))
					{
						isLocal = true;
					}
					else
					{
						isLocal = false;
					}
				} catch (System.Exception ex) {
					string lowerUri = uri.ToLower();
					if (lowerUri.StartsWith("http://") || lowerUri.StartsWith("https://"))
					{
						throw new IM("getXMLData", oU.YZ(ex));
					} else {
						isLocal = true;
					}
				}

				if (isLocal == true)
				{
					// The local uri is passed through oU.o and combined with fileLocation by oU.A
					// before it is opened.
					uri = oU.A(fileLocation, oU.o(uri));
					PvR stream = null;
					try {
						if (this.A == true) {
							PlZ result;
							result = oU.IP(b);
							stream = (PvR)result.Ba(uri, "r", false);
							byte[] buffer = new byte[10240];
							string chunk;
							Decoder decoder = null;
							int count;
							// The loop runs until BU returns 0 or L sets aborted, and only the
							// first count bytes of the buffer are decoded.
							while (!aborted && (count = stream.BU(buffer, 0, 10240)) > 0)
							{
								// This runs only while no charset is set, so detection happens on
								// the first chunk alone: a file starting FF FE is decoded as
								// utf-16le throughout.
								if (oU.Pd(charset)) {
									charset = DetectCharset(buffer);
								}

								// One decoder is kept across chunks, so a multi-byte character
								// split across a 10240-byte boundary is carried into the next chunk.
								if (decoder == null) {
									decoder = Encoding.GetEncoding(charset).GetDecoder();
								}
								char[] chars = new char[decoder.GetCharCount(buffer, 0, count)];
								int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
								chunk = new string(chars, 0, charCount);

								// In streaming mode only BASE64 is applied, chunk by chunk; HTML
								// and XML apply only when the whole content is read at once.
								if (this.X.Equals("BASE64")) {
									chunk = oU.Yt(chunk);
								}
								k(chunk);
							}
							// c runs once after the loop ends, whether the loop ended at end of
							// file or through an abort.
							c();
						} else {
							byte[] content = oU.D(b, uri);
							if (oU.Pd(charset)) {
								charset = DetectCharset(content);
							}
							string contentText = Encoding.GetEncoding(charset).GetString(content, 0, content.Length);
							if (this.X.Equals("BASE64")) {
								contentText = oU.Yt(contentText);
							} else if (this.X.Equals("HTML")) {
								contentText = oU.Yv(contentText);
							} else if (this.X.Equals("XML")) {
								contentText = oU.YQ(contentText);
							}
							k(contentText);
							c();
						}
					} catch (System.IO.IOException ioEx) {
						throw new IM("getXMLData", ioEx.Message);
					} finally {
						try
						{
							if(stream != null) {
								stream.lB();
							}
						}
						catch (System.Exception) {
						}
					}
				} else {
					// Registering this object with bpb.h lets Ph call back into v, d and the other
					// callback methods below.
					bpb = new Ph(b.lO());
					bpb.h(this);
					bpb.s(uri);
					// don't collect the content if verbosity is 3 or higher
					bpb.j(oU.k(b.lO().lg("verbosity"), 0) >= 3 ? 0 : 102400);

					string contentType = b.lJ("contenttype");	// application/json, application/xml

					string data = b.lJ("data");
					PAE parameters = new PAE();
					// Form parameters are only built when data is non-empty or the method is GET
					// or DELETE; otherwise, with empty data, customurlparams and
					// paramname/paramvalue are ignored.
					if (oU.Pd(data) == false || method.Equals("GET") || method.Equals("DELETE")) {
						//if "data" has value, append it to "customurlparams" (use "&" to handle both old and new style)
						if (oU.Pd(b.lJ("customurlparams")) == false) {
							parameters.Ka(b.lJ("customurlparams"));
						}

						int paramCount = b.li("paramname");
						if (paramCount > 0) {
							int valueCount = b.li("paramvalue");
							// Names and values pair up by index, so their counts must be equal.
							if (paramCount != valueCount) {
								throw new Ib("Mismatch between paramname and paramvalue parameters.");
							}

							for (int index = 0; index < paramCount; index++) {
								string paramName = b.Qp("paramname", index);
								string paramValue = b.Qp("paramvalue", index);

								// Parameters are joined with "&", including after customurlparams.
								if (parameters.R() > 0) {
									parameters.Ka("&");
								}
								parameters.Ka(paramName);
								parameters.Ka("=");
								if (oU.Pd(version) == false && (version.Equals("1.0") || version.Equals("2.0"))) {
									parameters.Ka(YPS.D(paramValue));
								} else {
									parameters.Ka(oU.PE(paramValue));
								}
							}
						}

					}

					// method could be GET, DELETE, POST or PUT
					if (method.Equals("GET") || method.Equals("DELETE")) { //http get, append customurlparams in url
						if (parameters.R() > 0) {
							if (uri.IndexOf('?') > 0) {
								uri = uri + "&" + parameters.ToString();
							} else {
								uri = uri + "?" + parameters.ToString();
							}
						}
						bpb.s(uri);
					} else if (method.Equals("POST") || method.Equals("PUT")) {	//http post, customurlparams refer to form, data refer to data
						if (oU.Pd(contentType)) {
							// Only POST and PUT set a default content type; for these the form
							// parameters become the request body through bpb.E.
							contentType = "application/x-www-form-urlencoded";
						}
						if (oU.Pd(data) == false) {
							if (contentType.Equals("application/x-www-form-urlencoded")) {
								// Data is encoded only for the form content type; with any other
								// content type, for example application/json, it is appended as
								// is.
								if (oU.Pd(version) == false && (version.Equals("1.0") || version.Equals("2.0"))) {
									parameters.Ka(YPS.D(data));
								} else {
									parameters.Ka(oU.PE(data));
								}
							} else {
								parameters.Ka(data);
							}
						}
						bpb.E(parameters.ToString());
					}
					bpb.M(contentType);

					bool failed = false;
					try {
						// The OAuth header is built after the body or query is final, because it
						// is computed from bpb.G and bpb.T and must match what is sent.
						if(oU.Pd(version) == false && (version.Equals("1.0") || version.Equals("2.0"))) {
							YPb oauth = YPb.NI(b);
							oauth.oM(contentType);
							if (parameters.R() > 0) {
								oauth.oo(bpb.G());
							}
							bpb.w("Authorization", YPS.j(oauth, method, bpb.T()));
						}
						bpb.X(method);
					} catch (System.Exception requestEx) {
						failed = true;
						// After an abort the exception is dropped, so T returns normally with
						// whatever content was already pushed.
						if (aborted) {
							failed = false; //do not throw error since user aborted
						} else {
							if (bpb.b() != null && bpb.b().Equals("") == false) {
								throw new Ib(bpb.b());
							} else {
								throw new Ib(requestEx);
							}
						}
					}
					finally {
						// A request that raised nothing and still left bpb.b null is reported as a
						// failure naming the method and the original uri.
						if (failed == false && bpb.b() == null) {
							throw new Ib("Unable to do a " + method + " on " + b.lJ("uri"));
						}
						bpb.M();
					}

					// In streaming mode nothing is pushed here; the response reaches M only
					// through v and d, which act only when A is true.
					if (!this.A) {
						if (this.X.Equals("BASE64")) {
							text = oU.Yt(bpb.b());
						} else if (this.X.Equals("HTML")) {
							text = oU.Yv(bpb.b());
						} else if (this.X.Equals("XML")) {
							text = oU.YQ(bpb.b());
						} else {
							text = bpb.b();
						}

						k(text);
						c();
					}
				}
			} else {
				// With no uri, the text input goes through the same X transform as a remote
				// response and is pushed once.
				if (this.X.Equals("BASE64")) {
					text = oU.Yt(text);
				} else if (this.X.Equals("HTML")) {
					text = oU.Yv(text);
				} else if (this.X.Equals("XML")) {
					text = oU.YQ(text);
				}

				k(text);
				c();
			}
			return;
		}

		public void L()
		{
			// The guard keeps repeated calls from calling c more than once; any exception from c
			// or bpb.u is swallowed.
			if (aborted) {
				return;
			}
			try
			{
				aborted = true;
				c();
				if (bpb != null) {
					bpb.u();
				}
			}
			catch (System.Exception)
			{
				// try to cleanup
			}
		}

		public void k(String b) {
			try {
				if(M != null) {
					M.R(b);
				}
			} catch (IM e) {
				i = e;
			}
		}

		public void c() {
			try {
				if(M != null) {
					M.A();
				}
			} catch (IM e) {
				i = e;
			}
		}

		/// <summary>
		/// These callbacks have empty bodies, so the events they receive are ignored.
		/// </summary>
		public void l(int b, string e)
		{
		}
		public void l(string b, int e, string f)
		{
		}
		public void K(int b, string e)
		{
		}

		public void d(int e)
		{
			// Event code 1 in streaming mode marks the end of the content, so it is the only case
			// that calls c.
			if ((e == 1) && A)
			{
				c();
			}
		}
		public void d(int e, string f)
		{
		}
		public void a(string e, string f)
		{
		}
		public void N(string e, bool[] f)
		{
		}
		public void v(Byte[] a, String b, String c, String d, Boolean[] e)
		{
		}
		public void a(String b)
		{
		}
		public void O(string e, string f, string g, string h, string m, bool n)
		{
		}
		public void N(int e)
		{
		}
		public void d(string e, int f, string g)
		{
		}
		public void K(int e, string f, string g)
		{
		}
		public void v(int e, long f, int g, byte[] h)
		{
			// Only event code 1 carries content; its bytes are accumulated in bpc and the
			// resulting string is forwarded at once.
			if (aborted == false && (this.A) && (e == 1))
			{
				try {
					bpc.T(h);
					k (bpc.q());
				} catch (System.Exception ex) {
					i = new Ib(ex);
				}
			}
		}
		/// <summary>
		/// Checks the first bytes for a byte order mark and defaults to utf-8. Example: EF BB BF
		/// gives "utf-8", FF FE gives "utf-16le" and FE FF gives "utf-16be". Any buffer shorter
		/// than 3 bytes gives "utf-8".
		/// </summary>
		private string DetectCharset(byte[] data)
		{
			byte[] utf8Bom = new byte[] { 0xef, 0xbb, 0xbf };
			byte[] utf16LeBom = new byte[] { 0xff, 0xfe };
			byte[] utf16BeBom = new byte[] { 0xfe, 0xff };

			if (data.Length >= 3)
			{
				if (data[0] == utf8Bom[0] && data[1] == utf8Bom[1] && data[2] == utf8Bom[2])
				{
					return "utf-8";
				}
				else if (data[0] == utf16LeBom[0] && data[1] == utf16LeBom[1])
				{
					return "utf-16le";
				}
				else if (data[0] == utf16BeBom[0] && data[1] == utf16BeBom[1])
				{
					return "utf-16be";
				}
				else
				{
					return "utf-8";
				}
			}
			else
			{
				return "utf-8";
			}
		}
	}
}
