using System;
using System.Data.SqlTypes;
using EvdeFen.DynamicsCRM;
using MelmeTro;
using CSOAP;
using CSoap;
using DynamicsCRMWebServices;
using CSJSON;
using System.Web;
namespace brabetix
{
	/// <remarks>
	/// The HFL class provides the implementation for the RemoveItemCampaign
	/// stored procedure.
    /// <p>
    /// Remove campaignitem in list
    /// </p>
	/// </remarks>
	internal class HFL : HHO , CJ , HHC
	{
		/// <summary>
		/// Returns the RSB XML descriptor to be used for the stored procedure.
		/// </summary>
		/// <remarks>
		///		This method returns an XML formatted string. This string has the
		///		complete description of the parameters used in this stored procedure.
		///		It also has the definition of the parameters that are returned as
		///		a result of the procedure execution.
		/// </remarks>
		public string T()
		{
			// The descriptor is built line by line; its inputs include the campaignid and entityid
			// values that BuildRequest reads by those exact names.
			CDB _vac = new CDB();
			_vac.mI("<rsb:info                    desc='Remove campaignitem in list.'>");
			_vac.mI(HJC.R);
			_vac.mI(HJC.n);
			// Renaming any input here without changing the matching name read in BuildRequest
			// leaves that value empty at run time.
			_vac.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			_vac.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			_vac.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			_vac.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			_vac.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			_vac.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			_vac.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			// BuildRequest reads this input by the exact name campaignid, so the two must stay in
			// step.
			_vac.mI("<input name='campaignid'         desc='campaignid' />");
			// BuildRequest reads this input by the exact name entityid.
			_vac.mI("<input name='entityid'       desc='entityid' />");
			// The timeout, proxy, firewall and logfile inputs appear a second time in the
			// descriptor.
			_vac.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			_vac.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			_vac.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			_vac.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			_vac.mI("");
			_vac.mI("</rsb:info>");
			string _service = _vac.ToString();
			return _service;
		}

		/// <summary>
		/// Procedure execution.
		/// </summary>
		/// <param name="c">
		///		The context of this procedure instance.
		/// </param>
		/// <remarks>
		///		This method builds the request payload and sends it to the
		///		organization service of the remote server. Unexpected errors are
		///		wrapped into a CoreException.
		/// </remarks>
		public void a(CvN c)
		{
			// The context must be taken in before CreateClient and BuildRequest run, since both
			// read the settings through s.
			i(c);
			try
			{
				// CreateClient is virtual, so derived classes pick the client kind while sharing
				// the request and the response handling.
				HLL _equip = CreateClient();
				// The endpoint is the server URL setting with the organization service path added,
				// so the setting holds only the base address.
				_equip.oV(s.Cn(HJO.A) + @"/XRMServices/2011/Organization.svc", BuildRequest());
			}
			catch (JI oe)
			{
				// JI is rethrown as it is so a parse or fault message reaches the caller
				// unwrapped; every other exception becomes a CoreException.
				throw oe;
			}
			catch (System.Exception e)
			{
				throw HRQ.A("CoreException", CKN.K(e), new object[] {});
			}
		}

		/// <summary>
		/// Handles the parsed response.
		/// </summary>
		/// <param name="o">
		///	The parsed response.
		/// </param>
		/// <remarks>
		///		Objects that are passed to this method should be of type
		///		HFe.  This 
		///		method writes the success flag and either the Id or the error to the output.
		/// </remarks>
		public void VV(object o)
		{
			// The cast throws if the parser hands over anything other than HFe.
			HFe _whirls = (HFe) o;
			if(_whirls.T)
			{
				this.D.WU("success", "true");
				// The Id joins the two inputs with a pipe, for example campaign A and entity B
				// give "A|B". The values come from the fields set in BuildRequest, so a request
				// must have been built first.
				this.D.WU("Id", RO.so("{0}|{1}", new string[] { campaignId ,  entityId }  ));
			}
			else
			{
				this.D.WU("success", "false");
				// On failure the code and message come from the service fault; either stays empty
				// when the fault lacks that element.
				this.D.WU("errorcode", _whirls.i);
				this.D.WU("errormessage", _whirls.x);
			}
		}

		/// <summary>
		/// Creates an instance of the helper class.
		/// </summary>
		/// <returns>
		/// A helper class.
		/// <seealso cref="HLL"/>
		/// </returns>
		protected internal virtual HLL CreateClient()
		{
			// HFD.d supplies the parser that reads the result or fault of an Execute request and
			// passes it back to VV through this handler.
			HLL _lamps = HLL.g(s, HFD.d((HHC) this));
			return _lamps;
		}

		/// <summary>
		/// Get the request payload.
		/// </summary>
		/// <returns>
		/// Returns the payload of the request.
		/// </returns>
		protected internal virtual string BuildRequest()
		{
            // Both fields are stored so that VV can report them later as the Id.
            campaignId = s.Cn("campaignid");
            entityId = s.Cn("entityid");
            // Entity is checked before campaign, so when both are empty the error names the
            // entity.
            if (RO.wX(entityId))
            {
                throw HRQ.A("CoreException", "The EntityId is null or empty.", new object[] { });
            }
            if (RO.wX(campaignId))
            {
                throw HRQ.A("CoreException", "The CampaignId_Id is null or empty.", new object[] { });
            }
            // Both values are XML-escaped before they go into the template; the template marks
            // them as guids, so the service validates the format.
            return RO.so(requestTemplate, new string[] { System.Security.SecurityElement.Escape(campaignId) , System.Security.SecurityElement.Escape(entityId) }  );
		}

		/// <summary>
		/// Data member that holds the parameter entityid.
		/// </summary>
		protected internal string entityId = "";

		/// <summary>
		/// Data member that holds the parameter campaignid.
		/// </summary>
		protected internal string campaignId = "";

		/// <summary>
		/// template
		/// </summary>
		private static string requestTemplate = 
			"\n" +
			"  <soap:Body>\n" + 
			"    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" + 
			"      <request i:type=\"b:RemoveItemCampaignRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n" + 
			"        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" + 
			"          <a:KeyValuePairOfstringanyType>\n" + 
			"            <c:key>CampaignId</c:key>\n" + 
			"            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">" + 
			"{0}" + 
			"</c:value>\n" + 
			"          </a:KeyValuePairOfstringanyType>\n" + 
			"          <a:KeyValuePairOfstringanyType>\n" + 
			"            <c:key>EntityId</c:key>\n" + 
			"            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">" + 
			"{1}" + 
			"</c:value>\n" + 
			"          </a:KeyValuePairOfstringanyType>\n" + 
			"        </a:Parameters>\n" + 
			"        <a:RequestId i:nil=\"true\" />\n" + 
			"        <a:RequestName>RemoveItemCampaign</a:RequestName>\n" + 
			"      </request>\n" + 
			"    </Execute>\n" + 
			"  </soap:Body>\n" + 
			"</soap:Envelope>";
	}
}
