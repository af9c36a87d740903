/*
 * Lists the columns of JSON data by running JsonGetOperation with this object as the row sink.
 * SetRepeatElements sets getallrepeatelementtags to TRUE and turns jsonpath into indexed
 * repeatelement values, then calls S.eA. Finish forwards each row it receives with S.PO.
 * CreateSchemaCommand runs this class through eA for its column listing.
 */
using System.Xml.XPath;

namespace JsonOperations { 
	internal class SystemTableColumnsCommand : CommandBase, ICommand, IRowSink
	{
		#region Operation Implementations
		
		public string Describe()
		{
			string retval = "<rsb:info desc='Retrieve and generate table columns from JSON data.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>"
					+ HttpRequestHandler.ConnectionInputs 
					+ HttpRequestHandler.OAuthInputs
					+ "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The XPath to an element that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=resultcodexpath            desc='The XPath of the result code element in the response.  The value located at the specified XPath will be compared to the specifeid resultsuccesscode.  If there is not a match, an exception will be thrown.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response. If specified and the resultcodexpath value does not match resultsuccesscode, the message located at this XPath will be contained within the exception thrown.'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return retval;
		}
		
		public void Execute(ICommandContext objInfo)
		{
			
			o(objInfo);
			
			SetRepeatElements(objInfo);
		}
		
		public void SetRepeatElements(ICommandContext objInfo)
		{
			// Set to TRUE unconditionally, whereas GetCommand keeps the caller's value with FALSE
			// as the fallback argument.
			this.P.Wj("getallrepeatelementtags", "TRUE");

			// Unlike GetCommand, jsonpath is turned into repeatelement values here even when
			// repeatelement values are already present; each entry B returns for jsonpath and ";"
			// goes to index 0, 1, 2 in order.
			if (!OperationUtils.Op(this.P.PG("jsonpath"))) {
				int _repeatIndex = 0;

				string[] _aggregateChunk = OperationUtils.B (this.P.PG ("jsonpath"), true, ";");

				foreach(string _path in _aggregateChunk)
				{
					this.P.ez ("repeatelement", _path, _repeatIndex);
					_repeatIndex++;
				}
			}

			// Runs with the adjusted parameter row and this object as sink, so rows it hands on
			// reach Finish.
			S.eA((ICommand)new JsonGetOperation (), this.P, this);
		}
		
		/// <summary>
		/// Forwards each row with S.PO; nothing is stored here.
		/// </summary>
		public void Finish(DataRow2 props)
		{
			S.PO();
		}
		#endregion	
	}

}
