/*
 * Fetches JSON text from an inline text input, a local file or an HTTP request, and feeds it piece
 * by piece to the DocumentParser in Processor through PushText, ending with Complete. For HTTP,
 * HttpTransport calls back into this object as its listener. OnTransfer decodes each received
 * chunk through TextBuffer and pushes it, and OnEndTransfer finishes the parse. Parse errors are
 * not thrown from these paths but kept in LastError, for the caller to raise after ExecuteRequest
 * returns. The cancelled flag, set once by Cancel, stops further file reads and transfer handling.
 */
using System;
using System.Net;

namespace JsonOperations
{
	internal class HttpRequestHandler : IHttpEvents, ITransferEvents
	{
		public static string RootPath = "/";

		/// <summary>
		/// Input descriptions for timeout, proxy, firewall, header, log and Kerberos settings,
		/// spliced into the Describe text of JsonRequestOperation.
		/// </summary>
		public static string ConnectionInputs = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";

		/// <summary>
		/// OAuth input descriptions, spliced into the same Describe text after ConnectionInputs.
		/// </summary>
		public static string OAuthInputs = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/><input name='token' desc='The access token for OAuth.'/><input name='token_secret' desc='The access token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/><input name='other_options' desc='Other options to control the behavior of OAuth.'/>";

		/// <summary>
		/// Created for each HTTP request in ExecuteRequest and stays null for the text and file
		/// sources, which PushRows checks before reading response headers.
		/// </summary>
		protected internal HttpTransport HttpClient = null;
		/// <summary>
		/// Accumulates received bytes across OnTransfer calls; the text that TakeText returns is
		/// what reaches the parser.
		/// </summary>
		protected internal TextDecoder TextBuffer = new TextDecoder();
		/// <summary>
		/// Holds the most recent parse or transfer error; a later error overwrites an earlier one.
		/// </summary>
		protected internal OperationException LastError = null;
		/// <summary>
		/// Set by Cancel and never cleared, so an instance stays cancelled for good.
		/// </summary>
		private bool cancelled = false;

		/// <summary>
		/// When null, PushText and Complete do nothing, so the request still runs but nothing is
		/// parsed.
		/// </summary>
		protected internal DocumentParser Processor;

		/// <summary>
		/// A non-empty uri always wins over text. The method defaults to GET and is upper-cased, so
		/// an input of post is handled as POST.
		/// </summary>
		protected internal void ExecuteRequest(ICommandContext a)
		{
			string c = a.GetInput("filelocation");
			string e = a.GetInput("uri");
			string f = a.GetInput("text");
			string i = a.GetInput("charset");
			string k = OperationUtils.DefaultIfEmpty(a.GetInput("method"), "GET");
			// Defaults to true and only matters for POST or PUT with form-urlencoded content.
			bool l = OperationUtils.ParseBool(a.GetInput("encodepostdata"), true);
			string n;
			bool o;
			string q;
			Uri r;
			string u, x;
			IFileStream z;
			IFileSystem aa;
			byte[] ad;
			int af;
			System.Text.Decoder decoder = null;
			char[] chars;
			Exception ag;
			string ah;
			PathBuilder ai;
			int aj, ak, al;
			string am, ap;
			bool @as;

			OAuthClient au;

			bool aw = OperationUtils.IsNullOrEmpty(k);
			if (!aw)
			{
				k = k.ToUpper();
			}

			// Only the exact strings 1.0 and 2.0 enable OAuth signing and switch value encoding
			// from UrlEncode to PercentEncode.
			n = a.GetInput("version");
			// At least one of uri or text is required; text is used only when uri is empty.
			aw = !OperationUtils.IsNullOrEmpty(e) || !OperationUtils.IsNullOrEmpty(f);
			if (!aw)
			{
				throw new ReaderException("The uri or text attribute must be specified.");
			}

			// o becomes true when uri names a local file rather than an HTTP resource.
			o = false;
			aw = OperationUtils.IsNullOrEmpty(e);
			if (!aw)
			{
				try
				{
					r = new Uri(e);
					u = r.Host;
					aw = !OperationUtils.IsNullOrEmpty(u) && !e.StartsWith("file:") && !e.StartsWith("//") && !e.StartsWith("\\\\");
					if (!aw)
					{
						o = true;
					}
					else
					{
						o = false;
					}
				}
				catch (Exception v)
				{
					x = e.ToLower();
					aw = !x.StartsWith("http://") && !x.StartsWith("https://");
					if (!aw)
					{
						throw new OperationException("getXMLData", OperationUtils.GetMessage(v));
					}
					o = true;
				}

				aw = !o;
				if (!aw)
				{
					// The uri is converted to a local path and resolved with filelocation before
					// it is opened.
					e = OperationUtils.ResolvePath(c, OperationUtils.ToLocalPath(e));
					z = null;

					try
					{
						aa = OperationUtils.GetFileSystem(a);
						z = (IFileStream)aa.Open(e, "r", false);
						ad = new byte[10240];
						af = 0;
						// Reads 10240-byte chunks until end of file or cancellation, decoding and
						// pushing each chunk at once.
						while(!cancelled && (af = z.Read(ad, 0, 10240)) > 0)
						{
							// Without a charset input, the charset is guessed from the first chunk
							// only. After that i is set and the single decoder is reused, and its
							// state carries multi-byte sequences split across chunk borders.
							aw = !OperationUtils.IsNullOrEmpty(i);
							if (!aw)
							{
								i = DetectCharset(ad);
							}

							if (decoder == null)
							{
								decoder = System.Text.Encoding.GetEncoding(i).GetDecoder();
							}

							chars = new char[decoder.GetCharCount(ad, 0, af)];
							PushText(new string(chars, 0, decoder.GetChars(ad, 0, af, chars, 0)));
						}

						// Runs even after a cancel stops the loop, finishing the parse with the
						// text read so far.
						Complete();
					}
					catch (Exception bf)
					{
						// Any failure while opening, decoding or reading, including an unknown
						// charset name, is rethrown wrapped in a ReaderException.
						ag = bf;
						throw new ReaderException(ag);
					}
					finally
					{
						// Close failures are caught here so they cannot replace an exception
						// already on its way out.
						try
						{
							aw = z == null;
							if (!aw)
							{
								z.Close();
							}
						}
						catch (Exception bg)
						{
							ag = bg;
						}
					}
				}
				else
				{
					// The transport is built from all command inputs and reports back through this
					// object's On* callbacks.
					HttpClient = new HttpTransport(a.GetInputs());
					HttpClient.SetListener((IHttpEvents)this);
					HttpClient.SetUrl(e);
					// A verbosity of 3 or more passes 0 as the transfer log limit; otherwise the
					// limit is 102400.
					HttpClient.SetTransferLogLimit(OperationUtils.ParseInt(a.GetInputs().GetValue("verbosity"), 0) >= 3 ? 0 : 102400);
					ah = a.GetInput("contenttype");
					q = a.GetInput("data");
					ai = new PathBuilder();
					// Query parameters are built only when no data input is given; when data is
					// present, they are not sent at all.
					aw = !OperationUtils.IsNullOrEmpty(q);
					if (!aw)
					{
						aw = OperationUtils.IsNullOrEmpty(a.GetInput("customurlparams"));
						if (!aw)
						{
							ai.Append(a.GetInput("customurlparams"));
						}
						aw = a.GetInputCount("paramname") <= 0;
						if (!aw)
						{
							aj = a.GetInputCount("paramname");
							ak = a.GetInputCount("paramvalue");
							// paramname and paramvalue counts must match. Pairs are joined as
							// name=value with & between them, and only the value is encoded.
							aw = aj == ak;
							if (!aw)
							{
								throw new ReaderException("Mismatch between paramname and paramvalue parameters.");
							}

							for(al = 0; al < aj; al++)
							{
								am = a.GetInputAt("paramname", al);
								ap = a.GetInputAt("paramvalue", al);
								aw = al <= 0;
								if (!aw)
								{
									ai.Append("&");
								}

								ai.Append(am);
								ai.Append("=");
								aw = OperationUtils.IsNullOrEmpty(n) || !n.Equals("1.0") && !n.Equals("2.0");
								if (!aw)
								{
									ai.Append(OAuthFlow.PercentEncode(ap));
								}
								else
								{
									ai.Append(OperationUtils.UrlEncode(ap));
								}
							}
						}
					}

					aw = !k.Equals("GET") && !k.Equals("DELETE");
					if (!aw)
					{
						aw = ai.Length() <= 0;
						if (!aw)
						{
							aw = e.IndexOf('?') <= 0;
							if (!aw)
							{
								e = e + "&" + ai.ToString();
							}
							else
							{
								e = e + "?" + ai.ToString();
							}
						}

						HttpClient.SetUrl(e);
					}
					else
					{
						// POST and PUT send the built string as the body. Other methods, such as
						// MERGE, send neither URL parameters nor a body.
						aw = !k.Equals("POST") && !k.Equals("PUT");
						if (!aw)
						{
							// A missing contenttype defaults to form-urlencoded, but only for POST
							// and PUT.
							aw = !OperationUtils.IsNullOrEmpty(ah);
							if (!aw)
							{
								ah = "application/x-www-form-urlencoded";
							}

							aw = OperationUtils.IsNullOrEmpty(q);
							if (!aw)
							{
								// data is encoded only when encodepostdata is true and the content
								// type is exactly form-urlencoded (case-sensitive); otherwise it
								// is sent unchanged. Without data, the query parameters built
								// above become the body.
								aw = !l || !ah.Equals("application/x-www-form-urlencoded");
								if (!aw)
								{
									aw = OperationUtils.IsNullOrEmpty(n) || !n.Equals("1.0") && !n.Equals("2.0");
									if (!aw)
									{
										ai.Append(OAuthFlow.PercentEncode(q));
									}
									else
									{
										ai.Append(OperationUtils.UrlEncode(q));
									}
								}
								else
								{
									ai.Append(q);
								}
							}

							HttpClient.SetPostData(ai.ToString());
						}
					}

					// ah can still be null here for GET, DELETE and other methods when no
					// contenttype input is given.
					HttpClient.SetContentType(ah);
					@as = false;
				
					try
					{
						// The Authorization header is built from the method and the final URL, so
						// it has to come after the query string and body are in place.
						aw = OperationUtils.IsNullOrEmpty(n) || !n.Equals("1.0") && !n.Equals("2.0");
						if (!aw)
						{
							au = OAuthClient.FromContext(a);
							au.SetContentType(ah);
							aw = ai.Length() <= 0;
							if (!aw)
							{
								au.SetPostData(HttpClient.GetPostData());
							}

							HttpClient.SetHeader("Authorization", OAuthFlow.BuildAuthorizationHeader(au, k, HttpClient.GetUrl()));
						}

						HttpClient.Send(k);
					}
					catch (Exception av)
					{
						// A failure after Cancel is swallowed. Otherwise a non-empty status line
						// becomes the error message, and failing that the original exception is
						// wrapped.
						@as = true;
						aw = !cancelled;
						if (!aw)
						{
							@as = false;
						}
						else
						{
							aw = HttpClient.GetStatusLine() == null || HttpClient.GetStatusLine().Equals("");
							if (!aw)
							{
								throw new ReaderException(HttpClient.GetStatusLine());
							}

							throw new ReaderException(av);
						}
					}
					finally
					{
						// With no exception and no status line, the request is reported as failed;
						// this also covers a cancelled request that received no status. Reset runs
						// only when this check passes.
						aw = @as || HttpClient.GetStatusLine() != null;
						if (!aw)
						{
							throw new ReaderException("Unable to do a " + k + " on " + a.GetInput("uri"));
						}

						HttpClient.Reset();
					}
				}
			}
			else
			{
				// Inline text is parsed in one piece.
				PushText(f);
				Complete();
			}
		}

		/// <summary>
		/// Acts only on the first call and returns at once after that. It finishes the parse before
		/// interrupting the transport, and ignores any failure from either step.
		/// </summary>
		public void Cancel()
		{
			bool c = !cancelled;
			if (!c)
			{
				return;
			}
			else
			{
				try
				{
					cancelled = true;
					Complete();
					c = HttpClient == null;
					if (!c)
					{
						HttpClient.Interrupt();
					}
				}
				catch (Exception)
				{
					// ignored
				}
			}
        }

		/// <summary>
		/// Parse errors are stored in LastError instead of being thrown, so transport callbacks and
		/// the file loop never see them.
		/// </summary>
		public void PushText(string a)
		{
			try
			{
				bool e = this.Processor == null;
				if (!e)
				{
					this.Processor.Parse(a);
				}
            }
			catch (OperationException c)
			{
				LastError = c;
			}
		}

		/// <summary>
		/// Reached from the file and text paths, from OnEndTransfer and from Cancel, so it can run
		/// more than once for a single request.
		/// </summary>
		public void Complete()
		{
			try
			{
				bool c = this.Processor == null;
				if (!c)
				{
					this.Processor.Finish();
				}
			}
			catch (OperationException a)
			{
				LastError = a;
			}
		}

		public void OnConnected(int a, string c)
		{
		}

		public void OnConnectionStatus(string a, int c, string e)
		{
		}

		public void OnDisconnected(int a, string c)
		{
		}

		/// <summary>
		/// Only an end-of-transfer reported with code 1 finishes the parse; any other code is
		/// ignored.
		/// </summary>
		public void OnEndTransfer(int a)
		{
			bool c = !(a == 1);
			if (!c)
			{
				Complete();
			}
		}

		public void OnError(int a, string c)
		{
		}

		public void OnHeader(string a, string c)
		{
		}

		public void OnRedirect(string a, bool[] c)
		{
		}

		public void OnSSLServerAuthentication(byte[] a, string c, string e, string f, bool[] i)
		{
		}

		public void OnSSLStatus(string a)
		{
		}

		public void OnSetCookie(string a, string c, string e, string f, string i, bool k)
		{
		}

		public void OnStartTransfer(int a)
		{
		}

		public void OnStatus(string a, int c, string e)
		{
		}

		public void OnLog(int a, string c, string e)
		{
		}

		/// <summary>
		/// Only chunks with code 1 are handled, and only before cancellation. Bytes are buffered in
		/// TextBuffer, whatever text it yields is pushed, and any failure is wrapped into
		/// LastError.
		/// </summary>
		public void OnTransfer(int a, long c, int e, byte[] f)
		{
			bool k = cancelled || !(a == 1);
			if (!k)
			{
				try
				{
					TextBuffer.Append(f);
					PushText(TextBuffer.TakeText());
				}
				catch (Exception i)
				{
					LastError = new ReaderException(i);
				}
			}
		}

		public HttpRequestHandler()
		{
		}

		/// <summary>
		/// Compares the start of the buffer with three fixed byte sequences: the three-byte one
		/// gives utf-8, and the two two-byte ones give utf-16le and utf-16be. No match, or a buffer
		/// under 3 bytes, gives utf-8. For example, a chunk starting 255,254 yields utf-16le.
		/// </summary>
		private string DetectCharset(byte[] a)
		{
			byte[] c = new byte[] { 239, 187, 191 };
			byte[] e, f;
			byte[] k = new byte[2];
			k[0] = 255;
			k[1] = 254;
			e = k;
			k = new byte[2];
			k[0] = 254;
			k[1] = 255;
			f = k;
			bool l = a.Length < 3;
			if (!l)
			{
				l = a[0] != c[0] || a[1] != c[1] || !(a[2] == c[2]);
				if (!l)
				{
					return "utf-8";
				}

				l = a[0] != e[0] || !(a[1] == e[1]);
				if (!l)
				{
					return "utf-16le";
				}

				l = a[0] != f[0] || !(a[1] == f[1]);
				if (!l)
				{
					return "utf-16be";
				}
			}

			return "utf-8";
		}
    }
}
