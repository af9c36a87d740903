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
	/// The HFI class provides the implementation for the RemoveMemberList
	/// stored procedure.
    /// <p>
    /// Remove memberlist in list
    /// </p>
	/// </remarks>
	internal class HFI : HHO , CJ , HHC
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
			// The descriptor lists listid and entityid, which are the exact names BuildRequest
			// reads.
			CDB _pled = new CDB();
			_pled.mI("<rsb:info                    desc='Remove memberlist in list.'>");
			_pled.mI(HJC.R);
			_pled.mI(HJC.n);
			// Renaming any input here without changing the matching name read in BuildRequest
			// leaves that value empty at run time.
			_pled.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			_pled.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			_pled.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			_pled.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			_pled.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			_pled.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			_pled.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			// BuildRequest reads this input by the exact name listid.
			_pled.mI("<input name='listid'         desc='listid' />");
            // BuildRequest reads this input by the exact name entityid.
            _pled.mI("<input name='entityid'       desc='entityid' />");
			// The timeout, proxy, firewall and logfile inputs appear a second time in the
			// descriptor.
			_pled.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			_pled.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			_pled.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			_pled.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			_pled.mI("");
			_pled.mI("</rsb:info>");
			string _rex = _pled.ToString();
			return _rex;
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
			// The context must be taken in before the client and the payload are built, since both
			// read settings through s.
			i(c);
			try
			{
				HLL _grail = CreateClient();
				// The server URL setting is the base address; the organization service path is
				// added to it.
				string serverUrl = s.Cn(HJO.A);
				_grail.oV(serverUrl + @"/XRMServices/2011/Organization.svc", BuildRequest());
			}
			catch (JI oe)
			{
				// JI is rethrown as it is so a parse or fault message keeps its text; all other
				// exceptions become a CoreException.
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
			HFe _cows = (HFe) o;
			if(_cows.T)
			{
				this.D.WU("success", "true");
				// The Id joins list and entity with a pipe, for example "L|E", and relies on the
				// fields set in BuildRequest.
				this.D.WU("Id", RO.so("{0}|{1}", new string[] { listId,  entityId }  ));
			}
			else
			{
				this.D.WU("success", "false");
				// The error code and message stay empty when the fault lacks those elements.
				this.D.WU("errorcode", _cows.i);
				this.D.WU("errormessage", _cows.x);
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
			// HFD.d builds the Execute response parser, which reports back to VV.
			HLL _icons = HLL.g(s, HFD.d((HHC) this));
			return _icons;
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
			listId = s.Cn("listid");
            entityId = s.Cn("entityid");
            // List is checked before entity, so when both are empty the error names the list.
            if (RO.wX(listId))
            {
                throw HRQ.A("CoreException", "The ListId_Id is null or empty", new object[] { });
            }
            if (RO.wX(entityId))
            {
                throw HRQ.A("CoreException", "The EntityId_Id is null or empty", new object[] { });
            }
            // The values are XML-escaped before being put into {0} (list) and {1} (entity).
            return RO.so(requestTemplate, new string[] { System.Security.SecurityElement.Escape(listId), System.Security.SecurityElement.Escape(entityId) });
		}

		/// <summary>
		/// Data member that holds the parameter listid.
		/// </summary>
		protected internal string listId = "";

		/// <summary>
		/// Data member that holds the parameter entityid.
		/// </summary>
		protected internal string entityId = "";

		/// <summary>
		/// template
		/// </summary>
		private static string requestTemplate = 
			"\n" +
			"  <soap:Body>\n" + 
			"    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" + 
			"      <request i:type=\"b:RemoveMemberListRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n" + 
			"        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" + 
			"          <a:KeyValuePairOfstringanyType>\n" + 
			"            <c:key>ListId</c:key>\n" + 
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
			"        <a:RequestName>RemoveMemberList</a:RequestName>\n" + 
			"      </request>\n" + 
			"    </Execute>\n" + 
			"  </soap:Body>\n" + 
			"</soap:Envelope>";
	}
}
