/*
 * Calls the getUserInfo operation of the enterprise SOAP endpoint and turns the reply into one
 * output record, or into an mw exception on a SOAP fault. R returns the fixed XML description of
 * inputs and outputs. V stores j, calls this.i(j), configures the request object S and adds a
 * SessionHeader carrying this.h. It then runs S.h(), records the server URL from S.c(), and gives
 * S.x() to a Jx parser together with a fault map and this as callback. OR either adds ServerURL
 * and emits the record, or saves the fault in fields that V checks once parsing has finished.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJb : Jcd, cm, cG
	{
		/// <summary>
		/// Set only by OR from the mapped faultcode; V throws mw after parsing whenever it is
		/// non-null, so a fault reply produces no output record.
		/// </summary>
		private string errorCode = null;
		private string errorMessage = null;
		/// <summary>
		/// Taken from S.c() in V after S.h() and before parsing, because OR copies it into every
		/// record it emits as ServerURL.
		/// </summary>
		private string serverUrl =null;
	/// <summary>
	/// Returns a fixed string that does not depend on instance state, so it can be called before or
	/// after V.
	/// </summary>
	public string R()
	{
		string xml = "<rsb:info desc='Retrieves personal information for the user associated with the current session.'>";
		xml += "<ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/>";
			xml += "<input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' />";		
			xml += "<input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' />";		
			xml += "<input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' />";		
			xml += "<input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' />";		
			xml += "<input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' />";		
			xml += "<input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/>";
			xml += "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
			xml += "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
			xml += "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />";
			xml += "<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />";													
			xml += "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />";			
			xml += "<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />";																			
			xml += "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />";		
			xml += "<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />";		
			xml += "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />";
			xml += "<input name='proxy_authtoken'   desc='The proxy authentication token.' />";
			xml += "<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>";
			xml += "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />";															
			xml += "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />";																		
			xml += "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />";		
			xml += "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />";	
			xml += "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>";
					
		xml += "<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
		xml += "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/>";

		xml += "<output name='AccessibilityMode' desc='Available in API version 7.0 and later. Indicates whether user interface modifications for the visually impaired are on (true) or off (false). The modifications facilitate the use of screen readers such as JAWS.' />";
		xml += "<output name='CurrencySymbol' desc='Currency symbol to use for displaying currency values. Applicable only when organizationMultiCurrency is false.' />";		
		xml += "<output name='OrganizationId' desc='ID of the organization. Allows third-party tools to uniquely identify individual organizations in Salesforce, which is useful for retrieving billing or organization-wide setup information.' />";
		xml += "<output name='OrganizationMultiCurrency' desc='Indicates whether the user's organization uses multiple currencies (true) or not (false).' />";
		xml += "<output name='OrganizationName' desc='Name of the users organization or company.' />";
		xml += "<output name='OrgDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is false. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' />";
		xml += "<output name='ProfileID' desc='ID of the profile associated with the role currently assigned to the user.' />";
		xml += "<output name='RoleID' desc='Role ID of the role currently assigned to the user.' />";
		xml += "<output name='SessionSecondsValid' desc='Number of seconds remaining until the user's session expires.' />";
		xml += "<output name='UserDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is true. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' />";
		xml += "<output name='UserEmail' desc='The users email address.' />";
		xml += "<output name='UserFullName' desc='The users full name.' />";
		xml += "<output name='UserID' desc='The users id.' />";
		xml += "<output name='UserLanguage' desc='Users language, which controls the language for labels displayed in an application. String is 2-5 characters long. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' />";
		xml += "<output name='UserLocale' desc='Users locale, which controls the formatting of dates and choice of symbols for currency. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' />";
		xml += "<output name='UserName' desc='Users login name.' />";
		xml += "<output name='UserTimeZone' desc='Users time zone.' />";
		xml += "<output name='UserType' desc='Type of user license assigned to the Profile associated with the user.' />";
		xml += "<output name='UserUISkin' desc='Available in API version 7.0 and later. Returns the value Theme2 if the user is using the newer user interface theme of the online application, labeled Salesforce. Returns Theme1 if the user is using the older user interface theme, labeled Salesforce Classic. In the online application, this look and feel setting is configurable from Setup by clicking Customize | User Interface.' />";
		// Jcd.o is appended last, right before the closing rsb:info tag, so everything listed
		// above precedes it.
		xml += rfo170L.Jcd.o + "</rsb:info>";
		return xml;
	}
	public void V(cQo j)
	{
		// The po.ac hook runs only when po.x() is true, and always before j is stored or any
		// request is set up.
		if (rfo170L.po.x())
			rfo170L.po.ac(j, null);
			
		a = j;
		this.i(j);
		
		// S is configured in this order: namespace, an empty value for g, endpoint x, the action
		// name getUserInfo, then the result path, which is the same path later given to the
		// parser.
		S.M("urn:enterprise.soap.sforce.com");
		S.g("");
		S.Z(x);
		S.y("getUserInfo");
      	S.N("/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result");

		String body = S.w();
		// The SessionHeader is appended after whatever S.w() returns and the combined text is
		// handed back through S.c, so existing text from S.w() is kept and the session element
		// follows it.
		body = body + "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + this.h + "</sessionId></SessionHeader>";
		
		S.c(body);
		S.h();
		
		// S.x() is read only after S.h(), and its text is what p0.r parses below.
		String s = S.x();
		
		serverUrl = S.c();
		
		rfo170L.Jx p0= new rfo170L.Jx(j);
		
		// The fault paths are mapped to the names "errorcode" and "exceptionMessage", the exact
		// keys OR reads, so renaming either side stops faults from being detected.
		crt cmap = new crt();
		cmap.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
		cmap.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
		// The "sf" prefix matches the ns prefix declared in R and the "sf:_" value set in OR.
		p0.o("sf");
		p0.U(this);
		// Parsing targets the same result path set on S at the top, with the fault map applied
		// alongside and true as the last argument.
		p0.r(s, cmap, "/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result", true);
		
		// The check runs only after p0.r has returned, so whatever OR stored during parsing is
		// what gets reported, with "GetUserInformation" as the first argument.
		if (errorCode != null)
				throw new rfo170L.mw("GetUserInformation", errorMessage);
	}
	/// <summary>
	/// No work is done here; the queue argument is ignored.
	/// </summary>
	public void OK(ccY<cSp> pqueue)
	{	
	}
	/// <summary>
	/// Handles one parsed element. With no "errorcode" value it is a result: it gets Fm("sf:_") and
	/// a ServerURL field from serverUrl and is emitted with j.WD(). Otherwise nothing is emitted,
	/// and the code and message are kept for V.
	/// </summary>
	public void OR(cQo j)
	{		
		cSp child = j.Wj();
		if (child.FO("errorcode") == null)
		{
			child.Fm("sf:_");
			child.TH("ServerURL", serverUrl);
			j.WD();
		}
		else
		{
			errorCode = child.FO("errorcode");
			errorMessage = child.FO("exceptionMessage");
			// Example: faultcode "sf:INVALID_SESSION_ID" with a faultstring that po.eX flags gives
			// the message "Could not get UserInformation from Salesforce. Error Code:
			// sf:INVALID_SESSION_ID".
			if (rfo170L.po.eX(errorMessage))
					errorMessage = "Could not get UserInformation from Salesforce. Error Code: " + errorCode;
		}
	}
	}
}
