/*
 * Discovers columns from XML data. D forces getallrepeatelementtags to TRUE and turns the xpath
 * pieces into indexed repeatelement entries. It then runs an XmlGetColumns through h.Bx with M and
 * this handler. Each row produced comes back through QB, which only calls h.lJ(). e runs the
 * inherited F before D.
 */
using EvdeFen;

namespace dvo170p
{
	class XmlSysTableColumnsHandler : YQN, PN, gE {
		public string p()
		{
			string result = "<rsb:info desc='Retrieve and generate table columns from XML data.'> " + YQS.y + YQS.boz + YQS.bpa + YQS.F + YQS.I + "<input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The XPath to an element that is repeated in the document (for example, /rss/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=resultcodexpath            desc='The XPath of the result code element in the response.  The value located at the specified XPath will be compared to the specifeid resultsuccesscode.  If there is not a match, an exception will be thrown.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response. If specified and the resultcodexpath value does not match resultsuccesscode, the message located at this XPath will be contained within the exception thrown.'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return result;
		}
		public void e(PvS input)
		{
			F(input);
			D(input);
		}
		public void D(PvS input)
		{
			// Set unconditionally, overriding any existing value, unlike XmlGetHandler, which
			// passes the existing value through oU.nF.
			this.M.Qm("getallrepeatelementtags", "TRUE");
			bool noXPath = oU.Pd(this.M.lg("xpath"));
			// Unlike XmlGetHandler, existing repeatelement entries are not checked first. Whenever
			// oU.Pd on xpath is false, the pieces oU.L returns for xpath and ";" are written at
			// positions 0, 1, 2 and so on.
			if (!noXPath)
			{
				int position = 0;
				string[] paths = oU.L(this.M.lg("xpath"), true, ";");
				for (int index = 0; index < paths.Length; index++)
				{
					string path = paths[index];
					this.M.Bz("repeatelement", path, position);
					position++;
				}
			}
			// This handler is passed as the gE argument, so its QB receives the column rows.
			this.h.Bx((PN)new XmlGetColumns(), this.M, this);
		}

		/// <summary>
		/// Each row only triggers h.lJ(); its values are not read.
		/// </summary>
		public void QB(PNk row)
		{
			this.h.lJ();
		}
	}
}
