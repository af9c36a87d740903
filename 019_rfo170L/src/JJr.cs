/*
 * Lists the batches of an asynchronous job and writes each batch id as an output record. JJr.V
 * resolves the session through this.i(j) and derives the job's batch URL from the server URL x. It
 * stores the url, the session id and two XPaths as named fields on an interaction from j.WS(),
 * then hands BatchListRequest, that interaction and itself to j.KH. BatchListRequest.V reads those
 * fields back by name, performs the exchange with a cQ and parses the reply, while TO writes the
 * id of each result it is given.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJr : Jcd, cm, Sk
	{
	public string R()
	{
		string xml = "<rsb:info desc='Gets the results of the batch.'>";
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

		xml += "<input name='jobid' desc='The id of the job.' required='true' />";
		
		xml += "<output name='id' desc='The id of the batch.' />";
		
		xml += "<output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' />";
		xml += "<output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' />";
		xml += "<output name='totalrecords' desc='The total number of records matching the query.' />";
		xml += "<output name='*' desc='Further output varies dependent upon the query.' />";
		xml += rfo170L.Jcd.o + "</rsb:info>";		
		return xml;
	}
	 public void V(cQo j)
        {
            if (rfo170L.po.x())
                rfo170L.po.ac(j, null);

            a= j;
            this.i(j);

            // jobid is read from a, which was set to j just above.
            string jobid = a.WY("jobid");
            
            // The URL keeps x up to "/Soap/", then adds "/async/", then the crd.l result for the
            // span from just after "/c/" to the last "/", then "/job/" + jobid + "/batch/". For x
            // = "…/services/Soap/c/21.0/ID" the kept prefix is "…/services" and the span encloses
            // "21.0". If x has no "/Soap/", IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            string url = this.x.Substring(0, this.x.IndexOf("/Soap/")) + "/async/" + crd.l(this.x, this.x.IndexOf("/c/") + 3, this.x.LastIndexOf("/")) + "/job/" + jobid + "/batch/";
           
           cSp aInteraction = j.WS();            
           rfo170L.po.ee(j.Wp(), aInteraction, false);
           aInteraction.TH("url", url);
           aInteraction.TH("session_id", this.h);
           // The field names set here (url, session_id, repeatElementXPath, errorElementXPath) are
           // the exact names BatchListRequest.V reads, so they must change together.
           aInteraction.TH("repeatElementXPath", "/batchInfoList/batchInfo");
           aInteraction.TH("errorElementXPath", "/error");
           j.KH(new rfo170L.BatchListRequest(), aInteraction, this);
        }
		/// <summary>
		/// TO writes through a, which only V assigns, so it depends on V having run on this
		/// instance first.
		/// </summary>
		public void TO(cSp aResultXML)
		{
			a.TR("Id", aResultXML.FO("id"));
            a.WD();
        }
	}

	/// <summary>
	/// Carries no fields of its own: every setting it uses comes from the cQo passed to V, and it
	/// acts as the parse callback for its own Jx.
	/// </summary>
	internal sealed class BatchListRequest : cG, cm
	{
		 internal BatchListRequest() : base()
		{
		}
        public void V(cQo a)
        {
            // Error and caught carry a failure out of the try, so the reply text can still be read
            // in finally and parsed before the exception is rethrown.
            bool Error = false;
            Exception caught = null;
            string xml = "";
            Jx p0 = new Jx(a);
            p0.U(this);
            cQ h= new cQ(a.Wp());
            try
            {
                h.o("1.0");
                h.v("application/xml; charset=UTF-8");
                // The session id travels under the name X-SFDC-Session, taken from the session_id
                // field set by JJr.
                h.M("X-SFDC-Session", a.WY("session_id"));
                xml = h.b(a.WY("url"));
            }
            catch (Exception ex)
            {
                // The server's error body is parsed below and reported through OR; the exception
                // is rethrown when OR does not throw.
                Error = true;
                caught = ex;
            }
            finally
            {
                // h.s() runs in finally, so xml ends up holding its result on success as well as
                // on failure, and h.o() follows it whether or not h.b threw.
                xml = h.s();
                h.o();
            }
            if (Error)
            {
                // On failure the reply is parsed against errorElementXPath only when it is
                // non-empty; an empty reply goes straight to rethrowing.
                if (!string.IsNullOrEmpty(xml))
                    p0.y(xml, a.WY("errorElementXPath"));
                throw caught;
            }           
             // Reached only when nothing was caught; the reply is then parsed against
             // repeatElementXPath.
             p0.y(xml, a.WY("repeatElementXPath"));
        }

        /// <summary>
        /// Nothing is done with the queue.
        /// </summary>
        public void OK(ccY<cSp> aQueue)
        {
            return;
        }

        public void OR(cQo a)
        {
            cSp aResult = a.Wj();
            // An element whose exceptioncode po.eX flags is emitted with a.WD(). Otherwise mw is
            // thrown with that code, with a null code turned into "", and with the
            // exceptionmessage value.
            if (rfo170L.po.eX(aResult.FO("exceptioncode")))
                a.WD();
            else
                throw new mw(aResult.FO("exceptioncode") == null ? "" : aResult.FO("exceptioncode"), a.Wj().FO("exceptionmessage"));
        }

		/// <summary>
		/// Returns an empty description; this class lists no inputs or outputs of its own.
		/// </summary>
		public string R()
		{
			string rc = "";
			return rc;
		}
	}
}
