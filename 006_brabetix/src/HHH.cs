/*
 * Sends a create-record request to the organization service endpoint. a runs HHO.i, builds an HFD
 * with r, and turns it into a sender with VF. It then builds the message from context values with
 * d and sends it with om. VV reports success and Id back to the context. HHJ and HHR override VF
 * to use HLL.i, while d stays shared.
 */
using System;

namespace brabetix
{
	/// <summary>*************************************************************************</summary>
	/// <remarks>
	/// PURPOSE:     Core functionality for executing the verb.
	/// 
	/// 17.0.0.40 Version
	/// </remarks>
	/// <seealso cref="HHO">HHO.cs</seealso>
	internal class HHH : HHO, CJ, HHC
	{
		/// <summary>
		/// The descriptor marks entityset as required and lists newid. Its output elements are
		/// success and id, and every piece is appended in the order of the mI calls.
		/// </summary>
		public string T()
		{
			CDB info = new CDB();
			info.mI("<rsb:info                     desc='Adds a given entity.'>");
			info.mI(HJC.n);
			info.mI(HJC.R);
			info.mI("<input name='entityset'       desc='The entity set to add to.' required='true' />");
			info.mI("<input name='newid'           desc='The new key id of record.' />");
			info.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			info.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			info.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			info.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			info.mI("");
			info.mI("<output name='success'  desc='Whether or not the entity was deleted.' />");
			info.mI("<output name='id'       desc='Id of the new entity.' />");
			info.mI("</rsb:info>");
			return info.ToString();
		}

		/// <summary>*
		/// Core execution method for the verb. Other verbs call this one.
		/// *</summary>
		public void a(CvN c)
		{
			// This must precede r and VF, because VF reads the settings field s that i assigns.
			i(c);
			// r and VF run before the try, so exceptions from them reach the caller without the
			// CoreException wrapping below.
			HFD call = r();
			HLL sendCallback = VF(call);
			string address = c.CC(HJO.A);
			try
			{
				// The message is built inside the try, so an exception from d, such as the one
				// HHO.h raises for a malformed id, goes through the same catch clauses.
				string message = d(c);
				// This verb sends with om, while HHF and HHU send with oV.
				sendCallback.om(address + "/XRMServices/2011/Organization.svc", message);
			}
			catch (JI)
			{
				throw;
			}
			catch (Exception e)
			{
				throw HRQ.A("CoreException", CKN.K(e));
			}
		}

		/// <summary>*
		/// Output from the verb.
		/// *</summary>
		/// <exception cref="JI">if something goes wrong</exception>
		public void VV(object o)
		{
			// A result of another type throws InvalidCastException, and a null result fails on the
			// next line.
			HFa receiveCallback = (HFa)o;
			if (receiveCallback.f)
			{
				// Only a successful result writes Id. CX is called after either branch.
				this.D.WU("success", "true");
				this.D.WU("Id", receiveCallback.E);
			}
			else
			{
				this.D.WU("success", "false");
			}
			this.D.CX();
		}

		/// <summary>*
		/// Build the XML message.
		/// *</summary>
		/// <exception cref="JI">if all relevant data is not present in the rsd.template</exception>
		//// "0"-entity name 
		protected internal string d(CvN c)
		{
			// Unlike HHF.y and HHU.s, these values are read from the context c rather than from
			// the settings field s.
			string insertClause = c.CC(HJO.I);
			string entityId = c.CC(HJO.g);
			// The HJO.c value passes through HHO.h. A value that fails the 8-4-4-4-12 shape check
			// throws here, before anything is sent.
			string key = HHO.h(c.CC(HJO.c));
			string x = E;
			// d is not virtual, so HHJ and HHR can change how the request is sent but not how this
			// message is built.
			string e = RO.so(x, new string[] { insertClause, entityId, key });
			return e;
		}

		protected internal virtual HLL VF(HFD call)
		{
			// VF is virtual: this base version wraps the call with HLL.g, and HHJ and HHR use
			// HLL.i.
			HLL sendCallback = HLL.g(this.s, call);
			return sendCallback;
		}

		protected internal virtual HFD r()
		{
			// This verb builds its call with HFD.O, whereas HHF.L and HHU.b use HFD.A.
			HFD call = HFD.O(this);
			return call;
		}

		/// <summary>*
		/// The body of an XML request to create a record in Microsoft CRM 2011.
		/// *</summary>
		private static string E = "\n  <soap:Body>\n      <Create xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n         <entity xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <b:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n{1}\n            </b:Attributes>\n            <b:EntityState i:nil=\"true\"/>\n            <b:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n            <b:Id>{2}</b:Id>\n            <b:LogicalName>{0}</b:LogicalName>\n            <b:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n         </entity>\n      </Create>\n   </soap:Body>\n</soap:Envelope>";
	}
}
