/*
 * Builds a batch body for an existing job, sends it to that job's batch URL, and hands the XML
 * reply to the inherited Jcd step d with the "/batchInfo" path. V takes the body from one of two
 * sources. If the "aggregate" input is given, it is used, and it is rewritten when the content
 * type is XML or ZIP_XML. Otherwise an sObjects document is generated from the indexed "new:*"
 * inputs. The session value h and the server URL this.x are inherited Jcd state that V reads only
 * after it has stored the context in a and called i.
 */
namespace rfo170L {
	internal class JJc : Jcd, cm {

		/// <summary>
		/// Returns the operation descriptor. Jcd.o is spliced in just before the closing rsb:info
		/// tag, so its content follows this class's own input and output entries.
		/// </summary>
		public string R() {
			string info = ("<rsb:info desc='Creates a batch update, insert, or delete and adds it to the specified job.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='id' desc='The id of the job.' required='true' /><input name='aggregate' desc='The xml aggregate to use in the batch. Alternative to using the new:* syntax.' /><input name='contenttype' desc='The type of content to use for the batches submitted to Salesforce.' values='XML,CSV,ZIP_XML,ZIP_CSV' default='XML' /><input name='temporarydirectory' desc='A temporary directory to use if submitting data as a ZIP.' /><input name='new:*' desc='Field values for the entry. Each index denotes a new entry.' /><output name='*' desc='Further output varies dependent upon the query.' />" + Jcd.o + "</rsb:info>");
			return info;
		}

		public void V(cQo context) {
			bool flag;
			// po.ac runs only when po.x() returns true. The flag is inverted first because every
			// test in this method branches on !flag.
			flag = !po.x();
			if (!flag) {
				po.ac(context, null);
			}
			a = context;
			string jobId = context.WY("id");
			// Runs before the request step further down, which reads the inherited h and this.x.
			this.i(context);
			string body = "";
			string aggregate = context.WY("aggregate");
			string contentType = context.WY("contenttype");
			// The aggregate is used whenever po.eX(aggregate) returns false. Otherwise the body is
			// generated from the new:* inputs.
			flag = po.eX(aggregate);
			if (!flag) {
				// Only XML and ZIP_XML aggregates are rewritten. Any other content type, such as
				// CSV, sends the aggregate text unchanged. The comparison is case-sensitive, so
				// "xml" also takes the unchanged path.
				flag = !contentType.Equals("XML") && !contentType.Equals("ZIP_XML");
				if (!flag) {
					// The bracket classes make the tag match case-insensitive, so <row>, <ROW> and
					// <Row> all become <sObject>, and their closing tags become </sObject>.
					aggregate = po.I(aggregate, "<[Rr][Oo][Ww]>", "<sObject>");
					aggregate = po.I(aggregate, "</[Rr][Oo][Ww]>", "</sObject>");
					// The index arguments mark the outer wrapper. For
					// "<rows><sObject>..</sObject></rows>" the first '>' is at 5, so 6 points just
					// past "<rows>", and LastIndexOf("</") finds the start of "</rows>". What lies
					// between is then placed inside the dataload-namespace sObjects root.
					aggregate = crd.J(aggregate, aggregate.IndexOf(">") + 1);
					aggregate = crd.l(aggregate, 0, aggregate.LastIndexOf("</"));
					body = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + aggregate + "</sObjects>";
				}
				else {
					body = aggregate;
				}
			}
			else {
				// Each name here is a full key such as "new:name". rowCount becomes the largest WD
				// result over all keys, so results of 3 and 2 give 3 rows. With no matching keys,
				// rowCount stays 0 and only the empty root is written.
				string[] fieldNames = context.Wp().FT("new:*");
				int rowCount = 0;
				int i = 0;
				while (i < fieldNames.Length) {
					string field = fieldNames[i];
					flag = rowCount >= context.WD(field);
					if (!flag) {
						rowCount = context.WD(field);
					}
					++i;
				}
				crZ builder = new crZ();
				builder.FV("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n");
				int row = 0;
				while (row < rowCount) {
					builder.FV("  <sObject>\r\n");
					i = 0;
					while (i < fieldNames.Length) {
						string field = fieldNames[i];
						// Values are read by zero-based row index. A value for which po.eX returns
						// true leaves that element out of the sObject instead of writing an empty
						// tag.
						string value = context.Xz(field, row);
						flag = po.eX(value);
						if (!flag) {
							// 4 is the length of "new:", so "new:LastName" yields the element name
							// "lastname".
							builder.FV("    <" + crd.J(field, 4).ToLower() + ">");
							// The ?? "" keeps the builder from receiving null when po.ar returns
							// null.
							builder.FV(po.ar(value) ?? "");
							builder.FV("</" + crd.J(field, 4).ToLower() + ">\r\n");
						}
						++i;
					}
					builder.FV("  </sObject>\r\n");
					++row;
				}
				builder.FV("</sObjects>");
				body = builder.ToString();
			}
			// Everything from here sits in try/finally, so http.o() with no arguments runs whether
			// the request succeeds or throws.
			cQ http = new cQ(context.Wp());
			try {
				http.o("1.0");
				// Maps each of the four declared content types to its type string. An unlisted
				// value leaves http.v uncalled.
				flag = !contentType.Equals("XML");
				if (!flag) {
					http.v("application/xml; charset=UTF-8");
				}
				else {
					flag = !contentType.Equals("ZIP_XML");
					if (!flag) {
						http.v("zip/xml; charset=UTF-8");
					}
					else {
						flag = !contentType.Equals("CSV");
						if (!flag) {
							http.v("text/csv; charset=UTF-8");
						}
						else {
							flag = !contentType.Equals("ZIP_CSV");
							if (!flag) {
								http.v("zip/csv; charset=UTF-8");
							}
						}
					}
				}
				// ZIP types go through JmG.t, which takes the file name "request.txt", the body
				// and the temporarydirectory input. Other types pass the body string straight to
				// http.x.
				flag = !contentType.StartsWith("ZIP");
				if (!flag) {
					http.g(JmG.t("request.txt", body, context.WY("temporarydirectory")));
				}
				else {
					http.x(body);
				}
				// Passes the session value h under the X-SFDC-Session name.
				http.M("X-SFDC-Session", h);
				// The URL is derived from this.x: the part before "/Soap/", then "/async/", then
				// the segment between "/c/" and the last '/'. A server URL ending
				// "/services/Soap/c/21.0/00D1" with job id 750x gives
				// ".../services/async/21.0/job/750x/batch".
				string url = crd.l(this.x, 0, this.x.IndexOf("/Soap/")) + "/async/" + crd.l(this.x, this.x.IndexOf("/c/") + 3, this.x.LastIndexOf("/")) + "/job/" + jobId + "/batch";
				string response = http.k(url);
				JNw reader = new JNw();
				reader.QN(response);
				// "/batchInfo" is the root path handed to the inherited d along with the context
				// and the parsed reply.
				this.d(context, reader, "/batchInfo");
			}
			finally {
				http.o();
			}
		}
	}
}
