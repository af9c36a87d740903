/*
 * Sends an add-member-to-list request to the organization service endpoint. a runs HHO.i, builds
 * the message with s, gets a sender from FD that wraps the HFD from b, and sends with oV. VV
 * writes success and Id to the context and calls CX. HHG and HHI override FD to use HLL.i, but
 * they still take their call from b.
 */
using System;

namespace brabetix
{
	internal class HHU : HHO, CJ, HHC
	{
		public string T()
		{
			CDB info = new CDB();
			// The inputs specific to this verb are listid and entityid. No output elements are
			// listed.
			info.mI("<rsb:info                    desc='Add memberlist in list.'>");
			info.mI(HJC.R);
			info.mI(HJC.n);
			info.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			info.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			info.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			info.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			info.mI("<input name='listid'         desc='listid' />");
			info.mI("<input name='entityid'       desc='entityid' />");
			info.mI("");
			info.mI("</rsb:info>");
			return info.ToString();
		}

		/// <summary>*
		/// Execution method
		/// *</summary>
		public void a(CvN c)
		{
			// This must run first, because both s() and FD read the settings field s that i
			// assigns.
			i(c);
			// Within this class the name s refers to the method s(), not the inherited settings
			// field.
			string message = s();
			string address = c.CC(HJO.A);
			// FD is called outside the try, so its exceptions skip the wrapping below. In HHF.a,
			// FU sits inside the try.
			HLL sendCallback = this.FD();
			try
			{
				sendCallback.oV(address + "/XRMServices/2011/Organization.svc", message);
			}
			catch (JI)
			{
				// JI keeps its type and stack. Any other exception from oV is wrapped by HRQ.A as
				// "CoreException" with CKN.K(e).
				throw;
			}
			catch (Exception e)
			{
				throw HRQ.A("CoreException", CKN.K(e));
			}
		}

		/// <summary>*
		/// Output
		/// *</summary>
		/// <exception cref="JI">if something goes wrong</exception>
		public void VV(object o)
		{
			// A result of another type throws InvalidCastException, and a null result fails on the
			// next line.
			HFa receiveCallback = (HFa)o;
			if (receiveCallback.f)
			{
				// Id is written only when f is true. CX runs after both branches.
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
		/// Prepare call
		/// *</summary>
		protected internal virtual HFD b()
		{
			// Each call returns a new HFD built through HFD.A from this instance. HHG and HHI
			// reuse it through base.b().
			HFD call = HFD.A(this);
			return call;
		}

		protected internal virtual HLL FD()
		{
			// FD is virtual. This base version uses HLL.g, and it uses base.s because the method
			// s() hides the field.
			HLL sendCallback = HLL.g(base.s, b());
			return sendCallback;
		}

		/// <summary>*
		/// Build the XML Message
		/// *</summary>
		protected internal virtual string s()
		{
			// Both values are read from the settings field and go into the template without the
			// HHO.h shape check that HHH.d applies.
			string ListId = base.s.Cn(HJO.Wd);
			string entityId = base.s.Cn(HJO.m);
			string x = E;
			// The two-value array fills the template's {0} ListId slot and {1} EntityId slot in
			// that order.
			string e = RO.so(x, new string[] { ListId, entityId });
			return e;
		}

		/// <summary>*
		/// The body of an XML request to add a member to a list in Microsoft CRM 2011.
		/// </summary>
		private static string E = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:AddMemberListRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>ListId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>EntityId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>AddMemberList</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
	}
}
