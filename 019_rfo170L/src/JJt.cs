/*
 * Fetches the details of one asynchronous job by its id. R describes the inputs, with id required.
 * V resolves the session through this.i(j), builds the job URL from x, and calls re.b on it with
 * this.h passed under the name X-SFDC-Session. The reply text is loaded into a JNw and given to
 * this.d with the /jobInfo path, and re.o() runs in finally.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJt : Jcd, cm
	{
	/// <summary>
	/// Returns a fixed string that does not depend on instance state.
	/// </summary>
	public string R()
	{
		string xml = "<rsb:info desc='Gets details about a job.'>";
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
		
		xml += "<input name='id' desc='The id of the job.' required='true' />";
		
		xml += "<output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' />";
		xml += "<output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' />";
		xml += "<output name='totalrecords' desc='The total number of records matching the query.' />";
		xml += "<output name='*' desc='Further output varies dependent upon the query.' />";
		xml += rfo170L.Jcd.o + "</rsb:info>";		
		return xml;
	}
	public void V(cQo j)
	{
		// re is created before the po.x check, so it exists for the finally block below.
		cQ re = new cQ(j.Wp());
		if (rfo170L.po.x()) 
			rfo170L.po.ac(j, null);
		
		// a is set before this.i(j), as in the other operations here.
		a = j;
        // The job id comes from the required "id" input and is read before this.i(j) runs.
        string id = a.WY("id");

      	this.i(j);
      
    	try
    	{
		    // Same "1.0" value and application/xml UTF-8 content type as the batch list request.
		    re.o("1.0");
		    re.v("application/xml; charset=UTF-8");
	        re.M("X-SFDC-Session", this.h);          
	        // Built like the batch-list URL but ends at "/job/" + id. For x =
	        // "…/services/Soap/c/21.0/ID" and id J, the result is "…/services/async/", then the
	        // crd.l result for the span enclosing "21.0", then "/job/J". An x without "/Soap/"
	        // makes Substring throw ArgumentOutOfRangeException inside the try, and finally still
	        // runs re.o().
	        string url = this.x.Substring(0, this.x.IndexOf("/Soap/")) + "/async/" + crd.l(this.x, this.x.IndexOf("/c/") + 3, this.x.LastIndexOf("/")) + "/job/" + id;
	        
	        // There is no catch here, so a failure from re.b leaves V after re.o() runs with no
	        // error body parsed, unlike the batch list request.
	        string s = re.b(url);
            JNw xmlReader = new JNw();
            // The reply text is loaded into a JNw with QN and handed to this.d with j and the
            // /jobInfo path.
            xmlReader.QN(s);
	        this.d(j, xmlReader, "/jobInfo");     
        }
	    finally{	
	        // re.o() runs whether the exchange succeeded or threw.
	        re.o();  
	    }
	}
	}
}
