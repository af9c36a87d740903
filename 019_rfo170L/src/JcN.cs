/*
 * Runs an OAuth 2.0 authorization against the platform's production or test login host and writes
 * the returned token values as outputs. It then looks up the enterprise server URL and the session
 * lifetime. The Jml object is configured with client id, secret, callback and endpoints, then
 * handed to Jme.f with a mode number chosen from authmode. Afterwards its parameter table (dd) and
 * token (q) feed the outputs and the follow-up requests. Those follow-up steps are best effort:
 * any exception there is only logged, and ExpiresIn is written either way.
 */
namespace rfo170L {
	internal class JcN : cm {

		public string R() {
			// Unlike the Jcd subclasses, this descriptor has no Jcd.o suffix.
			string info = "<rsb:info desc='Authenticate to Salesforce service. Gets the XAuth Token and Secret key associated with the User and Password provided.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/><input name='oauth_client_id'     desc='The consumer key for your salesforce app.' required='true'/><input name='oauth_client_secret' desc='The consumer secret key for your salesforce app.' required='true'/><input name='scope'           desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/><input name='state'           desc='Any value that you wish to be sent with the callback.'/><input name='api_version'     desc='The version of salesforce api.' default='29.0'/><input name='verifier'        desc='The verifier code.'/><input name='authmode'        desc='The mode to get auth request.' values='APP,WEB' def='APP'/><input name='sessiontimeout'  desc='The Session Timeout defined in the salesforce Security Controls in minutes.' values='15,30,60,120,240,480,720' default='120' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/></rsb:info>";
			return info;
		}

		public void V(cQo context) {
			bool flag;
			string loginUrl = context.WY("loginurl");
			Jml oauth = Jml.Og(context);
			oauth.y(context.WY("oauth_client_id"));
			oauth.t(context.WY("oauth_client_secret"));
			oauth.M(context.WY("callbackurl"));
			oauth.U("2.0");
			// The test endpoints are chosen only when po.eX(loginUrl) is false and the lower-cased
			// URL contains the test host name, so a mixed-case login URL still matches. Any other
			// login URL, or none, gets the production endpoints.
			flag = (po.eX(loginUrl) ? true : !loginUrl.ToLower().Contains("test.salesforce.com"));
			if (!flag) {
				oauth.N("https://test.salesforce.com/services/oauth2/token");
				oauth.g("https://test.salesforce.com/services/oauth2/authorize");
			}
			else {
				oauth.N("https://login.salesforce.com/services/oauth2/token");
				oauth.g("https://login.salesforce.com/services/oauth2/authorize");
			}
			oauth.NB("Salesforce Authorization Successful!");
			oauth.Ng("Salesforce Authorization Failed!");
			// po.eL gets "App" as its second argument. crd.P then tests the mode against "web" and
			// then "app". Web passes 0 to Jme.f, App passes 1 after adding scope and state, and a
			// value matching neither skips Jme.f.
			string authMode = po.eL(context.WY("authmode"), "App");
			flag = !crd.P(authMode, "web");
			if (!flag) {
				Jme.f(oauth, context, true, 0);
			}
			else {
				flag = !crd.P(authMode, "app");
				if (!flag) {
					// scope and state are added to the parameter table only in the app branch, and
					// only when po.eX returns false for them.
					string scope = context.WY("scope");
					flag = po.eX(scope);
					if (!flag) {
						oauth.dd().N("scope", scope);
					}
					string state = context.WY("state");
					flag = po.eX(state);
					if (!flag) {
						oauth.dd().N("state", state);
					}
					Jme.f(oauth, context, true, 1);
				}
			}
			crt tokenParams = oauth.dd();
			crQ enumerator = tokenParams.t();
			// Every table entry becomes an output under its own key, except refresh_token (matched
			// case-insensitively), which is renamed oauthrefreshtoken.
			while (enumerator.FF()) {
				object key = enumerator.FW();
				flag = !key.ToString().ToLower().Equals("refresh_token");
				if (!flag) {
					context.TR("oauthrefreshtoken", tokenParams.t(key).ToString());
				}
				else {
					context.TR(key.ToString(), tokenParams.t(key).ToString());
				}
			}
			context.TR("oauthaccesstoken", oauth.q());
			string logFile = context.WY("logfile");
			// 7200 seconds is 120 minutes, the descriptor's default sessiontimeout. It stays in
			// effect when the server URL is absent or the lookup below fails.
			int expiresIn = 7200;
			cQ http = new cQ(context.Wp());
			try {
				http.t("OAuth " + oauth.q());
				// The "id" parameter from the token reply is requested with the "OAuth "
				// authorization value set just above. A missing "id" entry throws inside the try
				// and ends up in the catch.
				string response = http.b(tokenParams.t((object)"id").ToString());
				d json = new d();
				json.a(true);
				json.f(response);
				json.M("/json/urls/enterprise");
				string serverUrl = json.p();
				flag = po.eX(serverUrl);
				if (!flag) {
					// Surrounding quotes are stripped only when the value is longer than 2
					// characters and both starts and ends with '"'. For example, "\"abc\"" (5
					// characters) is cut at indexes 1 and 4 to give "abc".
					flag = (serverUrl.Length <= 2 || !serverUrl.StartsWith("\"") || !serverUrl.EndsWith("\""));
					if (!flag) {
						serverUrl = crd.l(serverUrl, 1, serverUrl.Length - 1);
					}
					string apiVersion = context.WY("api_version");
					// When po.eX returns true for api_version, 29.0 is used, matching the
					// descriptor default. The chosen value then fills the {version} placeholder.
					flag = !po.eX(apiVersion);
					if (!flag) {
						apiVersion = "29.0";
					}
					serverUrl = serverUrl.Replace("{version}", apiVersion);
					context.TR("oauthserverurl", serverUrl);
					// The template's {0} slot, the sessionId in the SOAP header, is filled with
					// the access token from oauth.q().
					http.x(po.am(this.userInfoRequestTemplate, oauth.q()));
					http.v("text/xml");
					http.M("SOAPAction", "urn:enterprise.soap.sforce.com/getUserInfo");
					response = http.k(serverUrl);
					Jx reader = new Jx(context);
					crt xpaths;
					xpaths = new crt();
					// Two paths are mapped to column names: the SOAP fault string and
					// sessionSecondsValid. A fault in the first row raises mw, which the catch
					// below turns into a log entry.
					xpaths.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
					xpaths.N("/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result/sessionSecondsValid", "sessionTimeoutSeconds");
					reader.d(xpaths, "/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result", true);
					reader.i(response);
					ccY<cSp> rows = reader.k();
					flag = rows.g() < 1;
					if (!flag) {
						cSp row = rows.mE(0);
						flag = po.eX(row.FO("exceptionMessage"));
						if (!flag) {
							throw new mw("Salesforce OAuth", row.FO("exceptionMessage"));
						}
						else {
							// po.ee gets 7200 as its second argument, the same default as the
							// initial expiresIn.
							expiresIn = po.ee(row.FO("sessionTimeoutSeconds"), 7200);
						}
					}
					else {
						// Also caught below, so an empty reply leaves ExpiresIn at 7200.
						throw new mw("Salesforce OAuth", "No results from user info query.");
					}
				}
			}
			catch (System.Exception ex) {
				// Logging happens only when logfile is non-null. The exception is not rethrown, so
				// outputs written earlier remain and the method goes on to ExpiresIn.
				flag = logFile == null;
				if (!flag) {
					Jd.s(logFile).o(3, "Failed get user information for OAuth: " + po.mr(ex));
				}
			}
			finally {
				http.o();
			}
			// Written after the try block, so it is present whether or not the lookup succeeded.
			// WD() is then called once.
			context.TR("ExpiresIn", string.Concat((object)expiresIn));
			context.WD();
		}

		/// <summary>
		/// The {0} placeholder takes the access token. The body carries an empty getUserInfo
		/// element.
		/// </summary>
		private readonly string userInfoRequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><SOAP-ENV:Header><SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>{0}</sessionId></SessionHeader></SOAP-ENV:Header><SOAP-ENV:Body><getUserInfo xmlns=\"urn:enterprise.soap.sforce.com\"></getUserInfo></SOAP-ENV:Body></SOAP-ENV:Envelope>";
	}
}
