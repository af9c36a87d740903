/*
 * Obtains a security token from the Microsoft Online token service and records it on the item
 * passed to a. a calls Login, which checks the URL, user and password inputs and takes the URN
 * address from its own input or derives it from the URL. Login then calls RequestSecurityToken,
 * which builds the WS-Trust request, optionally first getting a security header from a federation
 * endpoint, posts the request and extracts the encrypted token. The result returns as a TokenInfo,
 * and a writes its expiry and data to the item before calling CX. T separately returns the XML
 * description of the inputs.
 */
using System;
using System.Security.Cryptography;

namespace brabetix
{
	internal class HRs : CJ
	{
		/// <summary>
		/// Security header used for direct sign-in. {0} takes the user and {1} the password, which
		/// is sent as PasswordText inside the token request. string.Format inserts both values as
		/// given.
		/// </summary>
		private static string UsernameTokenTemplate = "\n<o:UsernameToken u:Id=\"uuid-14bed392-2320-44ae-859d-fa4ec83df57a-1\">\n    <o:Username>{0}</o:Username>\n    <o:Password\n        Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{1}</o:Password>\n</o:UsernameToken>";
        /// <summary>
        /// WS-Trust issue request. The argument array in RequestSecurityToken must keep this order:
        /// {0} created time and {1} expiry time (the template appends Z), {2} security header, {3}
        /// a fresh message GUID, {4} URN address for AppliesTo, {5} token service URL for To.
        /// </summary>
        private static string TokenRequestTemplate = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n    xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n    xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">\n    <soap:Header>\n        <a:Action soap:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue\n        </a:Action>\n        <a:MessageID>urn:uuid:{3}\n        </a:MessageID>\n        <a:ReplyTo>\n            <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n        </a:ReplyTo>\n        <a:To soap:mustUnderstand=\"1\">{5}\n        </a:To>\n        <o:Security soap:mustUnderstand=\"1\"\n            xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n            <u:Timestamp u:Id=\"_0\">\n                <u:Created>{0}Z</u:Created>\n                <u:Expires>{1}Z</u:Expires>\n            </u:Timestamp>{2}\n        </o:Security>\n    </soap:Header>\n    <soap:Body>\n        <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">\n            <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n                <a:EndpointReference>\n                    <a:Address>{4}</a:Address>\n                </a:EndpointReference>\n            </wsp:AppliesTo>\n            <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue\n            </t:RequestType>\n        </t:RequestSecurityToken>\n    </soap:Body>\n</soap:Envelope>";
        /// <summary>
        /// Returns the input description as one string. CDB collects the opening tag, the shared
        /// HHs definitions, the log, firewall, proxy and timeout inputs, more HHs definitions and
        /// the closing tag, in the order they are appended.
        /// </summary>
        public string T()
		{
			CDB cdb = new CDB();
			cdb.mI("<rsb:info>");
			cdb.mI(HHs.c);
			cdb.mI(HHs.o);
			cdb.mI(HHs.l);
			cdb.mI(HHs.J);
			cdb.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			cdb.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			cdb.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			cdb.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			cdb.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			cdb.mI(HHs.W);
			cdb.mI(HHs.q);
			cdb.mI("</rsb:info>");
			string result = cdb.ToString();
			return result;
		}
		/// <summary>
		/// Logs in and stores the result on item. CX runs only after both values are written. Any
		/// exception, including Login's own validation errors, is rethrown as one CoreException
		/// whose message embeds RO.fM's text for the original.
		/// </summary>
		public void a(CvN item)
		{
			try
			{
				HRs.TokenInfo token = this.Login(item);
				item.WU("expiredtime", token.ExpiredTime);
				item.WU("securitydata", token.SecurityData);
				item.CX();
			}
			catch (System.Exception ex)
			{
				throw HRQ.A("CoreException", "Failed to login CRM Server: {0}", new object[]
				{
					RO.fM(ex)
				});
			}
		}
		/// <summary>
		/// Checks the inputs in the order URL, user, password, so the first empty one decides the
		/// error. It then resolves the URN address and STS endpoint and picks the request mode.
		/// </summary>
		private HRs.TokenInfo Login(CvN item)
		{
			string url = item.CC(HJO.A);
			if (RO.wX(url))
			{
				throw HRQ.A("CoreException", "The URL attribute is null or empty.", new object[0]);
			}
			string user = item.CC(HJO.x);
			if (RO.wX(user))
			{
				throw HRQ.A("CoreException", "The user attribute is null or empty", new object[0]);
			}
			string password = item.CC(HJO.s);
			if (RO.wX(password))
			{
				throw HRQ.A("CoreException", "The password attribute is null or empty", new object[0]);
			}
			string urnAddress = "";
			// An explicit URN address input takes precedence. Only when that input is empty is an
			// address derived from the URL, and GetUrnAddress throws for an unrecognised host.
			if (RO.wX(item.CC(HJO.O)))
			{
				urnAddress = HRs.GetUrnAddress(url);
			}
			else
			{
				urnAddress = item.CC(HJO.O);
			}
			string stsEndpoint = item.CC(HJO.J);
			if (RO.wX(stsEndpoint) || RO.wX(urnAddress))
			{
				throw HRQ.A("CoreExcecption", "The urnAddress or stsEndpoint could not be obtained.", new object[0]);
			}
			CIx settings = item.CS();
			RO.r(item.Cj(), settings, false);
			// If the endpoint equals the fixed Microsoft Online token address, no federation
			// endpoint is passed and the credentials go straight into the request. Any other
			// endpoint is used as a federation server, while the token request still goes to the
			// fixed address.
			if (stsEndpoint.Equals("https://login.microsoftonline.com/RST2.srf"))
			{
				return this.RequestSecurityToken(RO.wg(user), RO.wg(password), "https://login.microsoftonline.com/RST2.srf", null, urnAddress, settings);
			}
			return this.RequestSecurityToken(RO.wg(user), RO.wg(password), "https://login.microsoftonline.com/RST2.srf", stsEndpoint, urnAddress, settings);
		}
		private HRs.TokenInfo RequestSecurityToken(string user, string password, string stsUrl, string federationEndpoint, string urnAddress, CIx settings)
		{
			string securityHeader = "";
			if (RO.wX(federationEndpoint))
			{
                securityHeader = string.Format(HRs.UsernameTokenTemplate, user, password);
			}
			else
			{
				// Federation path: HHP builds a request using the option read from HJO.p, HLL.F
				// posts it to the federation endpoint, and Q turns the reply into the header
				// placed in the token request.
				HHP federation = new HHP();
				string federationOption = settings.Cn(HJO.p);
				string federationRequest = federation.u(user, password, "urn:federation:MicrosoftOnline", federationEndpoint, federationOption);
				string federationResponse = HLL.F(settings, null, federationEndpoint, federationRequest, null, null, settings.Cn(HJO.Lt), RO.x(settings.Cn(HJO.LY), 0));
				securityHeader = federation.Q(federationResponse, federationOption);
			}
			// times[0] and times[1] become Created and Expires. times[1] is also returned as
			// ExpiredTime, so the stored expiry equals the requested one without its Z suffix.
			string[] times = HLv.b();
			string request = string.Format(HRs.TokenRequestTemplate, new object[]
			{
				times[0],
				times[1],
				securityHeader,
				System.Guid.NewGuid().ToString(),
				urnAddress,
				stsUrl
			});
			string securityData = "";
			// This call is outside the try, so a transport failure reaches a without the parse
			// handling below.
			string response = HLL.F(settings, null, stsUrl, request, null, null, settings.Cn(HJO.Lt), RO.x(settings.Cn(HJO.LY), 0));
			try
			{
				Hta parser = new Hta();
				parser.Lw(response);
				parser.K("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/EncryptedData");
				securityData = parser.A();
			}
			catch (System.Exception ex)
			{
				// A non-empty response that fails the XPath step gives the generic parse message.
				// An empty response reports CKN.K's text for the exception instead.
				if (!RO.wX(response))
				{
					throw HRQ.A("CoreException", "The security response could not be parsed", new object[0]);
				}
				throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
			}
			HRs.TokenInfo token = new HRs.TokenInfo();
			token.ExpiredTime = times[1];
			token.SecurityData = securityData;
			return token;
		}
		/// <summary>
		/// Maps a Dynamics online URL to its URN by lowercase substring checks. For example, a URL
		/// with a host ending in crm4.dynamics.com yields urn:crmemea:dynamics.com. Each numbered
		/// host differs from crm.dynamics.com before the dot, so for a URL naming one host the
		/// order of the checks does not change the result.
		/// </summary>
		private static string GetUrnAddress(string url)
		{
			if (url.ToLower().Contains("crm.dynamics.com"))
			{
				return "urn:crmna:dynamics.com";
			}
			if (url.ToLower().Contains("crm2.dynamics.com"))
			{
				return "urn:crmsam:dynamics.com";
			}
			if (url.ToLower().Contains("crm3.dynamics.com"))
			{
				return "urn:crmcan:dynamics.com";
			}
			if (url.ToLower().Contains("crm4.dynamics.com"))
			{
				return "urn:crmemea:dynamics.com";
			}
			if (url.ToLower().Contains("crm5.dynamics.com"))
			{
				return "urn:crmapac:dynamics.com";
			}
			if (url.ToLower().Contains("crm6.dynamics.com"))
			{
				return "urn:crmoce:dynamics.com";
			}
			if (url.ToLower().Contains("crm7.dynamics.com"))
			{
				return "urn:crmjpn:dynamics.com";
			}
			if (url.ToLower().Contains("crm8.dynamics.com"))
			{
				return "urn:crmind:dynamics.com";
			}
			if (url.ToLower().Contains("crm9.dynamics.com"))
			{
				return "urn:crmgcc:dynamics.com";
			}
			if (url.ToLower().Contains("crm10.dynamics.com"))
			{
				return "urn:crmtip:dynamics.com";
			}
			if (url.ToLower().Contains("crm11.dynamics.com"))
			{
				return "urn:crmgbr:dynamics.com";
			}
			throw HRQ.A("CoreException", "The URN address could not be obtained from the Dynamics CRM URL.", new object[0]);
		}
		/// <summary>
		/// Carries the Expires time string and the EncryptedData content from RequestSecurityToken
		/// back to a.
		/// </summary>
		internal sealed class TokenInfo
		{
			public string ExpiredTime;
			public string SecurityData;
		}
	}
}
