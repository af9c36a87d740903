/*
 * Tests a connection by sending one request for the uri with parsing turned off. When uri passes
 * the Op check, parsedata is set to FALSE and JsonRequestOperation runs through S.Wh. Any
 * exception becomes an OperationException titled Connection failed, carrying only the original
 * message. Without a uri no request is made, and in both cases a success=true row is sent.
 */
namespace JsonOperations
{
	
	internal class TestConnectionCommand : CommandBase, ICommand
	{
		#region Operation Implementations
		
		public string Describe()
		{
			string retval = "<rsb:info desc='Tests a connection to a JSON file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>"
					+ HttpRequestHandler.ConnectionInputs 
					+ HttpRequestHandler.OAuthInputs
					+ "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return retval;
		}
		
		public void Execute(ICommandContext objInfo)
		{
			
			o(objInfo);
			
			TestConnection(objInfo);
		}
		
		public void TestConnection(ICommandContext objInfo)
		{
			if (!OperationUtils.Op (this.P.PG ("uri"))) {
				try {
					this.P.Wj ("parsedata", "FALSE");
					this.S.Wh ((ICommand)new JsonRequestOperation (), this.P);
				} catch (System.Exception e) {
					throw new OperationException ("Connection failed", e.Message);
				}
			}

			// Reached only when the request did not throw or when no uri was given.
			this.S.We("success", "true");
			S.PO();
		}
		#endregion	
	}

}
