/*
 * Checks connectivity by sending a RetrieveVersion request to the CRM Organization service and
 * returning the reply as serverversion. a() requires both URL inputs before building the client
 * through the overridable Vk(). VV() writes each returned item as one row. HJz and HRO only
 * replace Vk() so the client is built with HLL.i instead of HLL.g.
 */
using System;
using System.Xml.Serialization;
using System.Data.CData.DynamicsCRM;
namespace brabetix 
{
	///<summary> 
	/// Information about the TestConnection stored procedures. 
	///</summary>
	internal class HJt : HHO, CJ, HHC
	{
		#region Schema

		///<summary>
		///Returns information about this stored procedure and its parameters.
		///</summary>
		///<returns>
		///Protocol information.
		///</returns>
		public string T() 
		{
			CDB b = new CDB();
			b.mI("<rsb:info>");
			b.mI(HHs.o);		
			b.mI("<input name='url'/>");
			b.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			b.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"); 
			b.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"); 
			
			b.mI("<output name='serverversion'/>");
			

			b.mI("</rsb:info>");
			
			string s = b.ToString();

			return s;
		}

		#endregion

		#region Goals

		///<summary>
		///Validates the input, makes the request and processes the response.
		///</summary>
		///<param name="inpt">
		///An input parameter accessor used to get input parameter values or metadata.
		///</param>
		///<exception cref="JI">
		///The request did not succeed.
		///</exception> 
		public void a (CvN inpt) 
		{
			i(inpt);
			
			CIx row = inpt.CS();
			RO.r(inpt.Cj(), row, false);

			// Both HJO.V and HJO.A must be non-empty. Both checks throw the same message, so the
			// error does not say which input was missing.
			string url = inpt.CC(HJO.V);
			
			if (RO.wX(url)) 
			{
				throw HRQ.A("CoreException", "The URL attribute is null or empty.");
			}
		
			
			string orgurl = inpt.CC(HJO.A);
			
			if (RO.wX(orgurl)) 
			{
				throw HRQ.A("CoreException", "The URL attribute is null or empty.");
			}
			
			// The fixed Organization.svc path is appended to the organization URL.
			string orgport = orgurl + "/XRMServices/2011/Organization.svc";
			
			// The request info comes from HFD.Fu, and the client comes from Vk() so subclasses can
			// change only the client.
			HFD hfd = HFD.Fu(this);
			HLL hll = Vk(hfd);
			try
			{
				// The literal carries only the SOAP body and the closing envelope tag, with no
				// opening envelope.
				hll.oV(orgport, "<soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:RetrieveVersionRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" />\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>RetrieveVersion</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>");
			}
			catch (JI ji) 
			{
				throw ji;
			}
			catch (Exception e) 
			{
				throw HRQ.A("CoreException", CKN.K(e));
			}
			

		}

		protected internal virtual HLL Vk(HFD requestInfo) 
		{
			HLL FKv = HLL.g(s, requestInfo);
			return FKv;
		}
		
		public void VV(Object o) 
		{
			// The item is cast to string, so a non-string item throws InvalidCastException here.
			D.WU("serverversion",(string)o);
			D.CX();
		}
		#endregion
	}
	
	
	///<summary>
	/// Information about the TestConnection stored procedures.
	///</summary>
	internal class HJz : HJt
	{
		/// <summary>
		/// Same request and output as HJt; only the client factory differs.
		/// </summary>
		protected internal override HLL Vk(HFD requestInfo)
		{
			HLL FKv = HLL.i(s, requestInfo);
			return FKv;
		}
	}
	
	
	///<summary> 
	/// Information about the TestConnection stored procedures.
	///</summary>
	internal class HRO : HJt
	{
		protected internal override HLL Vk(HFD requestInfo)
		{
			HLL FKv = HLL.i(s, requestInfo);
			return FKv;
		}
	}
}
