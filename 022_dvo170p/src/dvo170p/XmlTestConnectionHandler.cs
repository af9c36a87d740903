/*
 * Tests a connection. When oU.Pd on uri is false, it runs an XmlGet through h.QO with parsedata
 * set to FALSE in M. Either way it then reports success as "true" and calls h.lJ().
 */
using System;

namespace dvo170p
{
	class XmlTestConnectionHandler : YQN, PN {
		public string p()
		{
			string result = "<rsb:info desc='Tests a connection to a XML file using the specified URI.'> " + YQS.y + YQS.boz + YQS.bpa + YQS.F + YQS.I + "<input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return result;
		}
		public void e(PvS input)
		{
			F(input);
			D(input);
		}
		public void D(PvS input)
		{
			bool noUri = oU.Pd(this.M.lg("uri"));
			if (!noUri)
			{
				try
				{
					// parsedata is written into M before the run, and the XmlGet receives that
					// same M.
					this.M.Qm("parsedata", "FALSE");
					h.QO((PN)new XmlGet(), this.M);
				}
				catch (Exception ex)
				{
					// Any failure during the run becomes an IM titled "Connection failed" that
					// carries only the original message text; the inner exception object is not
					// attached.
					throw new IM("Connection failed", ex.Message);
				}
			}
			// Reached on both paths, so success is reported even when no XmlGet ran.
			h.QB("success", "true");
			this.h.lJ();
		}
	}
}
