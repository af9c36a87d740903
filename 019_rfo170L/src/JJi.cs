/*
 * Calls getUpdated for one object type and UTC time span and emits one output record per updated
 * record Id. V checks that objecttype, startdate and enddate are set and creates a new Jmw in S.
 * It reuses serverurl and sessionid when both are given, otherwise calls this.y(j), then builds
 * the sObjectType, startDate and endDate body. The reply is parsed with this as callback: OR adds
 * each ids value to updatedIds, and V writes the collected values out only after parsing ends. R
 * describes these inputs and the Id output.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJi : Jcd, cm, cG
	{
        /// <summary>
        /// Filled by OR during p0.y and read by V afterwards; it is created with the instance and V
        /// never clears it.
        /// </summary>
        private crH<string> updatedIds = new crH<string>();
	public string R()
	{
		string xml = "<rsb:info desc='Retrieves the list of individual records that have been Updated within the given timespan for the specified object.'>";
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

		
		xml += "<input name='ObjectType'          description='Object type. The specified value must be a valid object for your organization.' required='true' />";
		
		xml += "<input name='StartDate'           description='Starting date/time (Coordinated Universal Time (UTC)—not local— timezone) of the timespan for which to retrieve the data. The API ignores the seconds portion of the specified dateTime value (for example, 12:30:15 is interpreted as 12:30:00 UTC).'  required='true' />";
				
		xml += "<input name='EndDate'             description='Ending date/time (Coordinated Universal Time (UTC)—not local— timezone) of the timespan for which to retrieve the data. The API ignores the seconds portion of the specified dateTime value (for example, 12:35:15 is interpreted as 12:35:00 UTC).'  required='true' />";
		
		xml += "<output name='Id'                desc='ID of the updated records which satisfy the start and end dates specified in the getUpdated() call.' />";
				
		xml += rfo170L.Jcd.o + "</rsb:info>";			
		return xml;
	}
	public void V(cQo j)
	{
		if (rfo170L.po.x())
			rfo170L.po.ac(j, null);
		
		// The three checks run in order, and the first input for which po.eX is true raises a
		// QueryException naming it, so nothing is sent until all three are present.
		if (rfo170L.po.eX(j.WY("objecttype")))
			throw rfo170L.JmH.d("QueryException", "The 'objecttype' input attribute must be specified.");

		if (rfo170L.po.eX(j.WY("startdate")))
			throw rfo170L.JmH.d("QueryException", "The 'startdate' input attribute must be specified.");

		if (rfo170L.po.eX(j.WY("enddate")))
			throw rfo170L.JmH.d("QueryException", "The 'enddate' input attribute must be specified.");

	    a = j;
	    // S gets a new Jmw built from j on every call, so request settings made on an earlier S do
	    // not carry over.
	    this.S = new rfo170L.Jmw(j);            
	    
	    // Both values are needed to skip this.y(j): a sessionid without a serverurl, or the
	    // reverse, still goes through y.
	    if(!rfo170L.po.eX(j.WY("sessionid")) && (!rfo170L.po.eX(j.WY("serverurl"))))
			this.y(j);
	    else
	    {
		    // These become x and h, which S.Z(x) and the SessionHeader below use.
		    this.x = j.WY("serverurl");
	        this.h = j.WY("sessionid");
	    }
     	
	    S.M("urn:enterprise.soap.sforce.com");
	    S.Z(x);
	    S.y("getUpdated");
	    // Here the SessionHeader is passed on its own to S.c, without any earlier S.w() text.
	    S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + this.h + "</sessionId></SessionHeader>");

	    crZ re = new crZ();
	    re.FV("<sObjectType>");
	    re.FV(j.WY("objecttype"));
	    re.FV("</sObjectType>");
	    re.FV("<startDate>");
	    // Each date input is run through mY.M(...).w().v with the pattern yyyy-MM-dd'T'HH:mm:ssZ
	    // before being placed between its tags.
	    re.FV(mY.M(j.WY("startDate")).w().v("yyyy-MM-dd\'T\'HH:mm:ssZ"));
	    re.FV("</startDate>");
	    re.FV("<endDate>");
	    re.FV(mY.M(j.WY("endDate")).w().v("yyyy-MM-dd\'T\'HH:mm:ssZ"));
	    re.FV("</endDate>");
        // The whole body, sObjectType then startDate then endDate, is handed to S.e as one string.
        this.S.e(re.ToString());

        // This path names each ids element of the result, and the same path is passed to p0.y
        // below.
        S.N("/soapenv:Envelope/soapenv:Body/getUpdatedResponse/result/ids");
        S.h();
        
        rfo170L.Jx p0 = new rfo170L.Jx(j);	
		p0.U(this);
                    
        string s = S.x();      
        // p0.y parses s with only the ids path; no fault map is given here, unlike the
        // user-information call.
        p0.y(s, "/soapenv:Envelope/soapenv:Body/getUpdatedResponse/result/ids");

        // Fm("*") is applied to j.Wj() after parsing and before any Id is written.
        j.Wj().Fm("*");
        
        // One record per collected value, in the order OR added them: three ids elements give
        // three TR/WD pairs, and a reply with none writes nothing.
        foreach(string str in this.updatedIds)
		{
			j.TR("Id", str);
			j.WD();
		}
	}
	public void OR(cQo j)
	{
        // Each matched element's "_" value is added as is; no filtering is done here.
        string ids = j.Wj().FO("_");
        this.updatedIds.Add(ids);
	}
	}
}
