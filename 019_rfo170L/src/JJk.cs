/*
 * Implements Salesforce SOAP operations along with the single sign-on steps that feed them. JJk
 * sends a describeGlobal call and collects any SOAP fault through its OR callback, and JJN sends a
 * merge call built from the record ids it is given. JJa logs in either through this.y or through
 * an SsoAuthenticator subclass, then f writes the session id and server URL back into the input.
 * Each authenticator first builds a token request in its own way, then Login posts it to the token
 * endpoint and follows the returned identity URL to fill AccessToken and ServerUrl.
 */
using System;

namespace rfo170L
{
	/// <summary>
	/// Runs the describeGlobal call and turns its reply into rows. V registers this instance with
	/// the parser before parsing, and only OR ever sets errorCode, so the fault check at the end of
	/// V sees only what OR recorded during parsing.
	/// </summary>
	internal class JJk : Jcd, 
		cm,
		cG
	{
		/// <summary>
		/// Stays null until OR meets a row that has an errorcode value; a non-null value at the end
		/// of V makes V throw.
		/// </summary>
		private object errorCode = null;
		/// <summary>
		/// Starts as the fault string of the last fault row OR saw, and is replaced by a generic
		/// text when that string fails the po.eX test.
		/// </summary>
		private string errorMessage = null;
		/// <summary>
		/// The descriptor is built by plain string concatenation, so the shared Jcd.o fragment must
		/// be appended before the closing rsb:info tag. Otherwise it would land outside the
		/// element.
		/// </summary>
		public string R()
		{
			string info;
			info = "<rsb:info desc='Gets the names of all objects available to your Salesforce account.'>";
			info = info + "<ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/>";
			info = info + "<input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/>";
			info = info + "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
			info = info + "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>";
			info = info + "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>";
			info = info + "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/>";
			info = info + "<output name='objectcount'   desc='Count of the objects available.' /><output name='objectname#'   desc='Names of the objects available.' />";
			info = info + Jcd.o;
			info = info + "</rsb:info>";
			return info;
		}


		


		/// <summary>
		/// The call follows a fixed order: validate, pick the credentials, configure S, send, parse
		/// with this class as the row handler, copy the results off S, and only then check for a
		/// fault.
		/// </summary>
		public void V(cQo input) {
			string response;
			Jx parser;
			crt mapping;
			#region Validation
			if (po.x())
			{
				po.ac(input, null);
			}
			#endregion

			this.a = input;
			this.S = new Jmw(input);
		

			// When the po.eX test holds for either sessionid or serverurl, this.y(input) is left
			// to supply h and x. Otherwise both are taken from the input as given. h is embedded
			// in the SessionHeader below, and x is handed to S.Z.
			if (po.eX(input.WY("sessionid")) || po.eX(input.WY("serverurl")))
			{
				this.y(input);
			} else {
				this.x = input.WY("serverurl");
				this.h = input.WY("sessionid");
			}

			// S must be fully configured (namespace, endpoint from x, operation name and header)
			// before S.h() is called; the header carries h verbatim between sessionId tags.
			this.S.M("urn:enterprise.soap.sforce.com");
			this.S.Z(this.x);
			this.S.y("describeGlobal");
			this.S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" +
				this.h +
				"</sessionId></SessionHeader>");
			
			// The result path is registered before S.h() runs, and the reply text is read from
			// S.x() only afterwards.
			this.S.N("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result");
			this.S.h();

			response = this.S.x();

			// The fault code and fault string are mapped into the same mapping as the sobjects
			// fields. This lets OR tell a fault row from an object row just by its errorcode
			// column.
			parser = new Jx(input);
			mapping = new crt();
			mapping.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
			mapping.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");

			// The name, queryable and replicateable fields are exposed under the column names
			// tablename, queryable and supportgetdeleted.
			mapping.N("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/name", "tablename");
			mapping.N("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/queryable", "queryable");
			mapping.N("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/replicateable", "supportgetdeleted");

			parser.U(this);
			parser.r(response, mapping, "/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects",false);

			((ct)this).q = this.S.i();
			this.r = this.S.e();
			
			// A fault ends the operation with an mw labelled ListObjects that carries the message
			// OR stored.
			if (this.errorCode != null)
			{
				throw new mw("ListObjects", this.errorMessage);
			}
		}


		public void OK(ccY<cSp> rows) {
		}

		/// <summary>
		/// Decides for each parsed row whether it is a normal object row or a SOAP fault.
		/// </summary>
		public void OR(cQo item) {
			cSp row;
			row = item.Wj();

			// A row without an errorcode is an object row and goes to item.WD(); fault rows never
			// reach WD.
			if (row.FO("errorcode") == null)
			{
				item.WD();
				return;
			}

			// When several fault rows arrive, each one overwrites the values of the one before, so
			// the last fault wins.
			this.errorCode = row.FO("errorcode");
			this.errorMessage = row.FO("exceptionMessage");

			// If the fault string fails the po.eX test, the code is put into the message instead.
			// For example, errorcode X1 with no faultstring gives "Could not get the list of
			// tables from Salesforce. Error Code: X1".
			if (po.eX(this.errorMessage))
			{
				this.errorMessage = "Could not get the list of tables from Salesforce. Error Code: " + this.errorCode;
			}

		}

	}

	/// <summary>
	/// Runs the login operation and publishes sessionid, serverurl and metadataserverurl on the
	/// input so that later operations can reuse them.
	/// </summary>
	internal class JJa : Jcd, 
		cm
	{
		public string R()
		{
			string info;
			info = "<rsb:info desc='Login to the Salesforce server using your user name and password to get a sessionid and serverurl which can be used on other operations without having to login for each operation call.'>";
			info = info + "<ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/>";
			info = info + "<input name='loginurl'     desc='URL to the Salesforce server used for logging in.' default='https://www.salesforce.com/services/Soap/c/21.0' required='true' /><input name='user'         desc='Your Salesforce user name.' source='sf_user' required='true' /><input name='password'     desc='Your Salesforce password.' source='sf_password' required='true' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' />";
			info = info + "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
			info = info + "<output name='serverurl' desc='The server URL for the login response.' /><output name='sessionid' desc='The sessionid from the login response.' />";
			info = info + Jcd.o;
			info = info + "</rsb:info>";
			return info;
		}
		/// <summary>
		/// The ssotokenurl input chooses between the this.y login and an SSO login. Either path
		/// ends in f, and any SSO failure is collected into one error string that is thrown as a
		/// LoginException.
		/// </summary>
		public void V(cQo input) {
			string tokenUrl, ssoLoginUrl, user, password, error, idpName;
			SsoAuthenticator authenticator;
			string domain, apiToken, request;
			#region Validation
			if (po.x())
			{
				po.ac(input, null);
			}
			#endregion

			this.a = input;

			// These three fields are cleared first so that f never writes values left over from an
			// earlier call. The SSO branch never assigns bta, so metadataserverurl is written as
			// an empty string on that path.
			this.h = "";
			this.x = "";
			this.bta = "";
		
			tokenUrl = input.WY("ssotokenurl");

			if (po.eX(tokenUrl))
			{
				this.y(input);
			}
			else
			{
				ssoLoginUrl = input.WY("ssologinurl");
				user = input.WY("user");
				password = input.WY("password");
				error = null;

				// User and password are checked before anything else, so a missing credential is
				// reported even when the identity provider settings are also wrong.
				if (po.eX(user) || po.eX(password))
				{
					error = JmH.d("Login failed: You must provide a user and password to login.", new object[0]);
				}
				else if (po.eX(tokenUrl))
				{
					error = JmH.d("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.", new object[0]);
				}
				else
				{
					// Falls back to onelogin when IDPName fails the po.eX test. A ssologinurl
					// containing "onelogin" in any letter case also forces onelogin. For example,
					// IDPName okta with a ssologinurl on a onelogin host still picks
					// OneLoginAuthenticator.
					idpName = input.WY("IDPName");
					if (po.eX(idpName) || (!po.eX(ssoLoginUrl) && ssoLoginUrl.ToLower().IndexOf("onelogin") != -1))
					{
						idpName = "onelogin";
					}

					authenticator = null;

					// Provider names are matched through po.ey. The Okta path also needs the
					// domain and apiToken inputs, which the other providers ignore.
					if (po.ey("onelogin", idpName)) {
						authenticator = new OneLoginAuthenticator(ssoLoginUrl, user, password, tokenUrl);
					}
					else if (po.ey("pingfederate", idpName))
					{
						authenticator = new PingFederateAuthenticator(ssoLoginUrl, user, password, tokenUrl);
					}
					else if (po.ey("okta", idpName))
					{
						domain = input.WY("domain");
						apiToken = input.WY("apiToken");
						authenticator = new OktaAuthenticator(ssoLoginUrl, user, password, tokenUrl, domain, apiToken);
					}

					// GetTokenRequest must run before Login, because Login posts the request it
					// returns. Any exception from either step becomes the SSO Login failed
					// message, and h and x are then left empty.
					if (authenticator != null)
					{
						try {
							request = authenticator.GetTokenRequest(input);

							authenticator.Login(input, request);

							this.h = authenticator.AccessToken;
							this.x = authenticator.ServerUrl;
						}
						catch (System.Exception ex) {
							error = JmH.d("SSO Login failed: '{0}'.", new object[] { po.mr(ex) });
						}

					}else {
						error = JmH.d("Login failed: '{0}' is not a supported Identity Provider.", new object[] { ssoLoginUrl });
					}
				}

				// This is the only throw point for the SSO path; error stays null only when the
				// authenticator finished without an exception.
				if (error != null)
				{
					throw JmH.d("LoginException", error, new object[0]);
				}
			}

			// Both login paths end here, so the outputs are published whichever path supplied h
			// and x.
			this.f(input);
		}

		/// <summary>
		/// Writes whatever h, x and bta hold at this moment into the input under the sessionid,
		/// serverurl and metadataserverurl names, then calls this.M().
		/// </summary>
		internal void f(cQo input) {
			input.TR("sessionid", this.h);
			input.TR("serverurl", this.x);
			input.TR("metadataserverurl", this.bta);

			this.M();
		}
	}

	/// <summary>
	/// Base for the SSO flows. A subclass builds the provider-specific grant body in
	/// GetTokenRequest, and Login then exchanges that body for an access token and a server URL in
	/// two requests that must run in order.
	/// </summary>
	internal abstract class SsoAuthenticator {


		protected internal string LoginUrl = null;


		protected internal string User = null;


		protected internal string Password = null;


		protected internal string TokenUrl = null;


		/// <summary>
		/// AccessToken and ServerUrl start as empty strings and stay empty when a reply yields no
		/// rows, so callers get "" rather than null.
		/// </summary>
		public string AccessToken = "";
		public string ServerUrl = "";

		/// <summary>
		/// Set by RequestAccessToken from the id field of the token reply, and read only by
		/// RequestServerUrl.
		/// </summary>
		private string identityUrl = "";


		public SsoAuthenticator(string loginUrl, string user, string password, string tokenUrl) {
			this.LoginUrl = loginUrl;
			this.User = user;
			this.Password = password;
			this.TokenUrl = tokenUrl;
		}

		public abstract string GetTokenRequest(cQo input);

		/// <summary>
		/// Posts the form-encoded grant to TokenUrl and keeps the access_token and id fields of the
		/// first parsed row. On failure, the text from client.s() is preferred over the exception
		/// text. client.o() runs in finally on every path.
		/// </summary>
		private void RequestAccessToken(cQo input, string request) {
			cQ client = new cQ(input.Wp());

			try {
				client.v("application/x-www-form-urlencoded");
				client.x(request);
				string response = client.k(this.TokenUrl);


				cb parser = new cb(input);

				crt mapping = new crt();
				mapping.N("/access_token", "access_token");
				mapping.N("/id", "id_url");

				parser.B(mapping, new ccY<string>(), false);
				parser.c(response);
				ccY<cSp> rows = parser.h();

				if (rows != null && rows.g() > 0) {
					this.AccessToken = po.eL(rows.mE(0).FO("access_token"), "");
					this.identityUrl = po.eL(rows.mE(0).FO("id_url"), "");
				}
			}
			catch (System.Exception ex) {
				string error = client.s();

				if (po.eX(error))
				{
					error = po.mr(ex);
				}

				throw JmH.d("LoginException", JmH.d("Failed to get Access Token: '{0}'", new object[] { error }), new object[0]);
			}
			finally {
				client.o();
			}
		}

		/// <summary>
		/// Appends the access token as an oauth_token query parameter to the identity URL and reads
		/// urls/enterprise from the reply. ServerUrl is changed only when that value passes the
		/// po.eX check; the "{version}" token and "33.0" are passed along with it to po.a.
		/// </summary>
		private void RequestServerUrl(cQo input, string accessToken, string url) {
			cQ client = new cQ(input.Wp());

			try {
				string response = client.k(url + "?oauth_token=" + accessToken);

				cb parser = new cb(input);

				crt mapping = new crt();
				mapping.N("/urls/enterprise", "serverUrl");

				parser.B(mapping, new ccY<string>(), false);
				parser.c(response);
				ccY<cSp> rows = parser.h();

				if (rows != null && rows.g() > 0)
				{
					string serverUrl = po.eL(rows.mE(0).FO("serverUrl"), "");

					if (!po.eX(serverUrl))
					{
						this.ServerUrl = po.a(serverUrl, "{version}", "33.0");
					}
				}
			}
			catch (System.Exception ex) {
				string error = client.s();

				if (po.eX(error))
				{
					error = po.mr(ex);
				}

				throw JmH.d("LoginException", JmH.d("Failed to access Identity Url: '{0}'", new object[] { error }), new object[0]);
			}
			finally {
				client.o();
			}
		}


		/// <summary>
		/// RequestAccessToken must come first, since it sets both AccessToken and identityUrl,
		/// which the second request reads. If it throws, the second request is never made.
		/// </summary>
		public void Login(cQo input, string request) {
			this.RequestAccessToken(input, request);
			this.RequestServerUrl(input, this.AccessToken, this.identityUrl);
		}
	}

	/// <summary>
	/// Obtains a SAML assertion by sending a WS-Trust Issue request to LoginUrl, then wraps it in a
	/// saml2-bearer grant.
	/// </summary>
	internal sealed class PingFederateAuthenticator : SsoAuthenticator {
		public PingFederateAuthenticator(string loginUrl, string user, string password, string tokenUrl) 
		 : base (loginUrl, user, password, tokenUrl) {}

		/// <summary>
		/// Fills RequestTemplate as follows: {0} and {1} take the two timestamps, {2} and {3} the
		/// XML-escaped user and password, and {4} a new GUID used as the MessageID. {5} and {6}
		/// both take the escaped TokenUrl, and {7} is an empty string.
		/// </summary>
		public override string GetTokenRequest(cQo input) {
			string[] timestamps = CreateTimestamps();

			string template = RequestTemplate;
			string request = String.Format(template, timestamps[0], timestamps[1], System.Security.SecurityElement.Escape(User), System.Security.SecurityElement.Escape(this.Password), System.Guid.NewGuid().ToString(), System.Security.SecurityElement.Escape(this.TokenUrl), System.Security.SecurityElement.Escape(this.TokenUrl), "");

			// Copies every connection setting except user and password into a new settings object,
			// so the connection's own credentials are not sent to the identity provider.
			cSp settings = bm.d();

			cSp connectionSettings = input.Wp();
			string[] keys = connectionSettings.WV();
			for (int i = 0; i < keys.Length; i++) {
				string key = keys[i];

				if (!po.ey("user", key) && !po.ey("password", key)) {
					settings.TH(key, connectionSettings.FO(key));
				}
			}

			// Only a scheme that matches "basic" under po.ey sends IdpSystemUserName and
			// IdpSystemPassword. Any other value, including a missing one, sets authscheme to
			// none.
			string scheme = input.WY("IdpSystemScheme");

			if (po.ey("basic", scheme)) {
				settings.TH("authscheme", "basic");
				settings.TH("user", input.WY("IdpSystemUserName"));
				settings.TH("password", input.WY("IdpSystemPassword"));
			} else {
				settings.TH("authscheme", "none");
			}

			string clientCert = input.WY("idpSystemSSLClientCert");

			// The four client certificate settings are copied together, and only when
			// idpSystemSSLClientCert passes the po.eX check.
			if (!po.eX(clientCert)) {
				settings.TH("SSLClientCert", input.WY("idpSystemSSLClientCert"));
				settings.TH("SSLClientCertType", input.WY("idpSystemSSLClientCertType"));
				settings.TH("SSLClientCertPassword", input.WY("idpSystemSSLClientCertPassword"));
				settings.TH("SSLClientCertSubject", input.WY("idpSystemSSLClientCertSubject"));
			}

			string assertion = "";

			// If the reply has no Assertion element at the expected path, assertion stays "" and
			// the check after the try block throws.
			cQ client = new cQ(settings);

			try {
				client.v("application/soap+xml");
				client.x(request);
				string response = client.k(this.LoginUrl);

				JNw xml = new JNw();
				xml.QN(response);

				if (xml.Qt("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion")) {
					xml.Qs("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion");

					assertion = xml.J();
				}
			}
			catch (System.Exception ex) {
				// With no error body, the exception text is used. Otherwise the SOAP fault is
				// read: Reason/Text is read only once Code/Value exists, giving for example "Code:
				// s:Sender, Message:Bad login". If neither yields text, client.A() is used
				// instead.
				string errorResponse = client.s();
				string error = "";

				if (po.eX(errorResponse)) {
					error = po.mr(ex);
				} else {

					JNw xml = new JNw();
					xml.QN(errorResponse);

					if (xml.Qt("/Envelope/Body/Fault/Code/Value")) {
						xml.Qs("/Envelope/Body/Fault/Code/Value");
						error = "Code: " + xml.o();

						xml.Qs("/Envelope/Body/Fault/Reason/Text");
						error = error + ", Message:" + xml.o();
					}

					if (po.eX(error))
					{
						error = client.A();
					}
				}

				throw JmH.d("PingFederateException", JmH.d("Failed to get SAMLReponse Assertion: '{0}'", new object[] { error }), new object[0]);
			}
			finally {
				client.o();
			}

			// Covers both a missing Assertion element and an empty one.
			if (po.eX(assertion))
			{
				throw JmH.d("PingFederateException", JmH.d("Failed to get SAMLReponse Assertion: '{0}'", new object[] { "Assertion is null." }), new object[0]);
			}

			// Produces grant_type=urn:ietf:params:oauth:grant-type:saml2-bearer&assertion=
			// followed by the assertion as returned by po.au.
			crZ grant = new crZ();
			grant.FV("grant_type").FV("=").FV("urn:ietf:params:oauth:grant-type:saml2-bearer");
			grant.FV("&").FV("assertion").FV("=").FV(po.au(assertion));


			return grant.ToString();
		}


		/// <summary>
		/// Returns the created and expires stamps in that order, matching placeholders {0} and {1}.
		/// Expires is built from created.g() plus a fixed offset.
		/// </summary>
		protected internal static string[] CreateTimestamps() {
			string[] timestamps = new string[2];

			mY created = mY.x();
			mY expires = new mY(created.g() + 3000000000L, false, false).w();

			timestamps[0] = created.v(TimestampFormat);
			timestamps[1] = expires.v(TimestampFormat);

			return timestamps;
		}


		/// <summary>
		/// The 'T' is quoted as a literal and no zone is included; the template adds the trailing Z
		/// after each stamp.
		/// </summary>
		protected internal static string TimestampFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";

		/// <summary>
		/// The template goes through String.Format, so any literal brace added to it would have to
		/// be doubled; placeholders {0} to {7} are filled as described in GetTokenRequest.
		/// </summary>
		private static string RequestTemplate = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"\n" +
			"    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n" +
			"    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n" +
			"  <s:Header>\n" +
			"    <a:Action s:mustUnderstand=\"1\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</a:Action>\n" +
			"    <a:MessageID>urn:uuid:{4}</a:MessageID>\n" +
			"    <a:ReplyTo>\n" +
			"      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n" +
			"    </a:ReplyTo>\n" +
			"    <a:To s:mustUnderstand=\"1\">{6}</a:To>\n" +
			"    <o:Security s:mustUnderstand=\"1\"\n" +
			"        xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n" +
			"      <u:Timestamp u:Id=\"_0\">\n" +
			"        <u:Created>{0}Z</u:Created>\n" +
			"        <u:Expires>{1}Z</u:Expires>\n" +
			"      </u:Timestamp>\n" +
			"      <o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n" +
			"        <o:Username>{2}</o:Username>\n" +
			"        <o:Password\n" +
			"            Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{3}</o:Password>\n" +
			"      </o:UsernameToken>\n" +
			"    </o:Security>\n" +
			"  </s:Header>\n" +
			"  <s:Body>\n" +
			"    <t:RequestSecurityToken xmlns:t=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512\">\n" +
			"      <t:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</t:RequestType>{7}\n" +
			"      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n" +
			"        <a:EndpointReference>\n" +
			"          <a:Address>{5}</a:Address>\n" +
			"        </a:EndpointReference>\n" +
			"      </wsp:AppliesTo>\n" +
			"    </t:RequestSecurityToken>\n" +
			"  </s:Body>\n" +
			"</s:Envelope>";
	}

	/// <summary>
	/// Fetches a SAML response from a fixed assertion endpoint using an API key and the user's
	/// credentials, then builds an assertion grant from it.
	/// </summary>
	internal sealed class OneLoginAuthenticator : SsoAuthenticator {

		public OneLoginAuthenticator(string loginUrl, string user, string password, string tokenUrl) 
		 : base (loginUrl, user, password, tokenUrl) {}

		/// <summary>
		/// appId is the last element of what po.eh returns for LoginUrl and "/", and stays "" when
		/// LoginUrl fails the po.eX test.
		/// </summary>
		public override string GetTokenRequest(cQo input) {
			int i;

			string apiKey = input.WY("oneloginapikey");
			string appId = "";
			string samlResponse = "";

			if (!po.eX(LoginUrl))
			{
				string[] parts = po.eh(LoginUrl, "/");
				if (parts != null && parts.Length > 0)
				{
					appId = parts[parts.Length - 1];
				}
			}


			// The JSON body is assembled by hand. Every key and value, including app_id, goes
			// through po.av.
			crZ body = new crZ();
			body.FV("{");
			body.FV(po.av("api_key")).FV(":").FV(po.av(apiKey)).FV(",");
			body.FV(po.av("username")).FV(":").FV(po.av(this.User)).FV(",");
			body.FV(po.av("password")).FV(":").FV(po.av(this.Password)).FV(",");
			body.FV(po.av("app_id")).FV(":").FV(po.av(appId));
			body.FV("}");

			// Connection settings are copied without user and password, the same way the
			// PingFederate flow copies them.
			cSp settings = bm.d();
			cSp connectionSettings = input.Wp();
			string[] keys = connectionSettings.WV();
			for (i = 0; i < keys.Length; i++) {
				string key = keys[i];

				if (!po.ey("user", key) && !po.ey("password", key)) {
					settings.TH(key, connectionSettings.FO(key));
				}
			}

			cQ client = new cQ(settings);

			try {
				client.v("application/json");
				client.x(body.ToString());
				// Only the data field of the first parsed row is kept. When there are no rows,
				// samlResponse stays "" and the grant below is still built, with an empty
				// assertion.
				string response = client.k("https://api.onelogin.com/api/v3/saml/assertion");

				cb parser = new cb(input);

				crt mapping = new crt();
				mapping.N("/data", "samlResponse");

				parser.B(mapping, new ccY<string>(), false);
				parser.c(response);
				ccY<cSp> rows = parser.h();

				if (rows != null && rows.g() > 0)
				{
					samlResponse = po.eL(rows.mE(0).FO("samlResponse"), "");
				}
			}
			catch (System.Exception ex) {
				string error = client.s();

				if (po.eX(error))
				{
					error = po.mr(ex);
				}

				throw JmH.d("OneLoginException", JmH.d("Failed to get SAMLReponse Assertion: '{0}'", new object[] { error }), new object[0]);
			}
			finally {
				client.o();
			}

			// Produces grant_type=assertion, then the SAML browser profile URN as assertion_type,
			// then the SAML response as assertion; both values go through po.ed.
			crZ grant = new crZ();
			grant.FV("grant_type").FV("=").FV("assertion");
			grant.FV("&").FV("assertion_type").FV("=").FV(po.ed("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser"));
			grant.FV("&").FV("assertion").FV("=").FV(po.ed(samlResponse));

			return grant.ToString();
		}
	}

	/// <summary>
	/// Gets a SAML response by running a chain of requests against the domain. domain and apiToken
	/// come from the constructor, and userId is filled in by GetSessionToken.
	/// </summary>
	internal sealed class OktaAuthenticator : SsoAuthenticator {
		private string domain = null;
		private string apiToken = null;
		/// <summary>
		/// Set by GetSessionToken and read in OpenSessionRedirect and GetAppLinkUrl, so a session
		/// token must be requested before either of those runs.
		/// </summary>
		private string userId = null;

		public OktaAuthenticator(string loginUrl, string user, string password, string tokenUrl, string domain, string apiToken) 
		 : base (loginUrl, user, password, tokenUrl) {

			this.domain = domain;
			this.apiToken = apiToken;
		}

		/// <summary>
		/// One cQ instance carries all six requests and is closed once, in finally. The order
		/// matters: the cookie token needs the first session token, the redirect needs both of them
		/// plus userId, and the final page needs the second session token, the app link and the
		/// cookie token. The SAML response goes through po.aQ before it is put in the grant.
		/// </summary>
		public override string GetTokenRequest(cQo input) {
			cQ client = new cQ(input.Wp());

			try {
				string sessionToken = this.GetSessionToken(client, input);
				string cookieToken = this.GetCookieToken(client, input, sessionToken);
				this.OpenSessionRedirect(client, sessionToken, cookieToken);
				string secondSessionToken = this.GetSessionToken(client, input);
				string appLinkUrl = this.GetAppLinkUrl(client, input);
				string samlResponse = this.GetSamlResponse(client, sessionToken, secondSessionToken, cookieToken, appLinkUrl, input);

				samlResponse = po.aQ(samlResponse);

				crZ grant = new crZ();
				grant.FV("grant_type").FV("=").FV("assertion");
				grant.FV("&").FV("assertion_type").FV("=").FV(po.ed("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser"));
				grant.FV("&").FV("assertion").FV("=").FV(po.ed(samlResponse));

				return grant.ToString();
			}
			catch (mw ex) {
				string error = client.s();

				if (po.eX(error))
				{
					error = po.mr(ex);
				}

				throw JmH.d("LoginExcepiton", JmH.d("Failed to get SAMLReponse Assertion: '{0}'", new object[] { error }), new object[0]);
			}
			finally {
				client.o();
			}
		}

		/// <summary>
		/// Posts the user name and password as JSON to /api/v1/authn and reads sessionToken and the
		/// embedded user id. Calling it a second time overwrites userId with the value from the new
		/// reply.
		/// </summary>
		private string GetSessionToken(cQ client, cQo input) {
			string body = "{\"username\": " + po.av(this.User) + ",\"password\": " + po.av(this.Password) + ",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";

			client.f("application/json");
			client.v("application/json; charset=UTF-8");
			// The other Okta calls set t to "SSWS " plus apiToken. Because the client is shared,
			// this call passes null so that the authn request does not carry the value left by an
			// earlier step.
			client.t(null);
			client.x(body);

			string response = client.k("https://" + this.domain + "/api/v1/authn");
			cb parser = new cb(input);

			crt mapping = new crt();
			mapping.N("/sessionToken", "sessionToken");
			mapping.N("/_embedded/user/id", "userId");

			parser.B(mapping, new ccY<string>(), false);
			parser.c(response);
			ccY<cSp> rows = parser.h();

			string sessionToken = "";

			if (rows != null && rows.g() > 0) {
				sessionToken = po.eL(rows.mE(0).FO("sessionToken"), "");
				this.userId = po.eL(rows.mE(0).FO("userId"), "");
			}

			return sessionToken;
		}

		/// <summary>
		/// Exchanges the session token for a cookie token through the sessions endpoint; it returns
		/// "" when the reply has no rows.
		/// </summary>
		private string GetCookieToken(cQ client, cQo input, string sessionToken) {
			string body = "{\"sessionToken\": \"" + sessionToken + "\"}";

			client.f("application/json");
			client.v("application/json; charset=UTF-8");
			client.t("SSWS " + this.apiToken);
			client.x(body);

			string response = client.k("https://" + this.domain + "/api/v1/sessions?additionalFields=cookieToken");

			cb parser = new cb(input);

			crt mapping = new crt();
			mapping.N("/cookieToken", "cookieToken");

			parser.B(mapping, new ccY<string>(), false);
			parser.c(response);
			ccY<cSp> rows = parser.h();

			string cookieToken = "";

			if (rows != null && rows.g() > 0) {
				cookieToken = po.eL(rows.mE(0).FO("cookieToken"), "");
			}

			return cookieToken;
		}

		/// <summary>
		/// Builds a sessionCookieRedirect URL that carries the session token. Its redirectUrl
		/// points to the user's home app path, with the cookie token as onetimetoken, and is
		/// fetched through client.b.
		/// </summary>
		private void OpenSessionRedirect(cQ client, string sessionToken, string cookieToken) {
			string url = "https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=https://" + this.domain + "/home/salesforce/" + this.userId + "/46?onetimetoken=" + cookieToken;
			client.f("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");

			string page = client.b(url);
		}

		/// <summary>
		/// Reads the user's app links and returns the linkUrl of the row whose appName matches
		/// "salesforce" under po.ey. If several rows match, the last one wins; if none do, it
		/// returns "".
		/// </summary>
		private string GetAppLinkUrl(cQ client, cQo input) {
			string url = "https://" + this.domain + ("/api/v1/users/" + this.userId + "/appLinks");

			client.f("application/json");
			client.v("application/json");
			client.t("SSWS " + this.apiToken);

			string response = client.b(url);

			cb parser = new cb(input);

			crt mapping = new crt();
			mapping.N("/appName", "appName");
			mapping.N("/linkUrl", "linkUrl");

			parser.B(mapping, new ccY<string>(), false);
			parser.c(response);
			ccY<cSp> rows = parser.h();

			string linkUrl = "";

			for (int i = 0; i < rows.g(); i++) {

				if (po.ey("salesforce", rows.mE(i).FO("appName"))) {
					linkUrl = rows.mE(i).FO("linkUrl");
				}
			}

			return linkUrl;
		}

		/// <summary>
		/// The URLs are nested two deep. The inner redirect URL carries the first session token,
		/// the app link and the cookie token, and is passed through po.ed. It then becomes the
		/// redirectUrl of the outer URL, which carries the second session token.
		/// </summary>
		private string GetSamlResponse(cQ client, string sessionToken, string secondSessionToken, string cookieToken, string appLinkUrl, cQo input) {
			string redirectUrl = po.ed("https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=" + appLinkUrl + "?onetimetoken=" + cookieToken);
			string url = "https://" + this.domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + secondSessionToken + "&redirectUrl=" + redirectUrl;
			client.f("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");

			string page = client.b(url);

			return this.ExtractSamlResponse(page);
		}
		/// <summary>
		/// Collects every text run that starts at "&lt;input name" and ends at the next "/&gt;". It
		/// then keeps the value of the one whose name is "SAMLResponse", and the last such input
		/// wins. It returns "" when there is no such input.
		/// </summary>
		private string ExtractSamlResponse(string html) {
			string rest = html;

			ccY<string> inputs = new ccY<string>();

			int start = rest.IndexOf("<input name");

			// The scan stops at the first "<input name" that has no "/>" after it, so any inputs
			// after that point are ignored.
			while (start != -1) {

				rest = crd.l(rest, start, rest.Length);
				int end = rest.IndexOf("/>");

				if (end != -1) {
					string field = crd.l(rest, 0, end + 2);
					inputs.Add(field);
					rest = crd.l(rest, end, rest.Length);
				} else {
					break;
				}

				start = rest.IndexOf("<input name");
			}

			string samlResponse = "";

			for (int i = 0; i < inputs.g(); i++) {

				string candidate = inputs.mE(i);

				int index = candidate.IndexOf("name=\"SAMLResponse\"");

				if (index != -1)
				{
					// IndexOf plus 7 skips the seven characters of value=". Length minus 3 points
					// at the closing quote of a tag that ends in a quote followed by "/>". For
					// value="abc"/>, this yields abc.
					samlResponse = crd.l(candidate, candidate.IndexOf("value=\"") + 7, candidate.Length - 3);
				}

			}


			return samlResponse;
		}
	}

	/// <summary>
	/// Sends the merge call for one master record and a list of records to merge into it, and hands
	/// the parsed reply to this.d.
	/// </summary>
	internal class JJN : Jcd, 
		cm
	{
		public string R()
		{
			string info;
			info="<rsb:info></rsb:info>";
			return info;
		}

		/// <summary>
		/// Three inputs must pass the po.eX check before anything is sent, and each failure throws
		/// a QueryException that names the input: objecttype, masterrecordid and recordtomergeids.
		/// </summary>
		public void V(cQo input) {
			#region Validation
			if (po.x())
			{
				po.ac(input, null);
			}
			if (po.eX(input.WY("objecttype")))
			{
				throw JmH.d("QueryException", "The 'objecttype' input attribute must be specified.", new object[0]);
			}
			if (po.eX(input.WY("masterrecordid")))
			{
				throw JmH.d("QueryException", "The 'masterrecordid' input attribute must be specified.", new object[0]);
			}
			if (po.eX(input.WY("recordtomergeids")))
			{
				throw JmH.d("QueryException", "The 'recordtomergeids' input attribute must be specified.", new object[0]);
			}
			#endregion

			this.a = input;
			this.S = new Jmw(input);

			// Credentials are chosen the same way as in the describeGlobal operation: this.y runs
			// unless both sessionid and serverurl are present.
			if (po.eX(input.WY("sessionid")) || po.eX(input.WY("serverurl")))
			{
				this.y(input);
			}
			else
			{
				this.x = input.WY("serverurl");
				this.h = input.WY("sessionid");
			}

			this.S.M("urn:enterprise.soap.sforce.com");
			this.S.Z(this.x);
			this.S.y("merge");
			this.S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" +
				this.h +
				"</sessionId></SessionHeader>");


			// Each entry of ids becomes its own recordToMergeIds element after the masterRecord
			// element. The object type is XML-escaped into the xsi:type attribute, and the master
			// id into Id.
			string[] ids = po.eh(input.Wj().FO("recordToMergeIds"), ",");

			crZ request = new crZ();
			
			request.FV("<request>");
			request.FV("<masterRecord xsi:type=\"");
			request.FV(System.Security.SecurityElement.Escape(input.WY("objectType")));
			request.FV("\">");
			request.FV("<Id>");
			request.FV(System.Security.SecurityElement.Escape(input.WY("masterRecordId")));
			request.FV("</Id>");
			request.FV("</masterRecord>");

			for (int i = 0; i < ids.Length; i++) {
				string id = ids[i];
				request.FV("<recordToMergeIds>");
				request.FV(System.Security.SecurityElement.Escape(id));
				request.FV("</recordToMergeIds>");
			}

			request.FV("</request>");
			this.S.e(request.ToString());

			this.S.N("/soapenv:Envelope/soapenv:Body/mergeResponse/result");
			this.S.h();

			string response = this.S.x();

			JNw xml = new JNw();
			xml.QN(response);

			// The reply is loaded into a JNw document, and this.d receives it together with the
			// mergeResponse result path.
			this.d(input, xml, "/soapenv:Envelope/soapenv:Body/mergeResponse/result");
		}
	}
}
