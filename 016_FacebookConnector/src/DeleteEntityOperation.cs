/*
 * Removes one Graph API object named by the ID input. Execute checks the inputs and builds a
 * versioned graph.facebook.com URL that ends in the object id. It then adds the access token and,
 * when a client secret is also given, an appsecret_proof, sends one request and accepts only an
 * exact success body. Every failure leaves Execute as a WrappedException, and the HTTP object is
 * closed on both success and failure. GetDescription returns the rsb:info schema text, which
 * combines the shared AuthSchema with proxy, firewall, logging and certificate inputs.
 */
using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// Deletes data from Facebook.
internal class DeleteEntityOperation : FacebookOperationBase, IOperation
{
	/// <summary>
	/// The input is stored in the inherited Request field first, so base-class helpers see the same
	/// source. The two GetRequiredInput calls are made only for their exception and their return
	/// values are dropped. They run before the HTTP object is created, so a missing ID or token
	/// fails before any network setup.
	/// </summary>
	public void Execute(ParamSource input)
	{
		// save values into global context
		Request = input;

		// validate required parameters are set
		this.GetRequiredInput("ID", input);
		this.GetRequiredInput("AccessToken", input);


		// get a handle to the HTTP utility object
		UploadRequest http = new UploadRequest(input.ec());

		string url = string.Format("https://graph.facebook.com/v{0}/", (object) input.eo("version")) + StringUtil.wc(input.eo("id"));

		// get tokens and client secret and create URL call
		string accessToken = input.eo("AccessToken");
		string clientSecret = input.eo("client_secret");

		// The token is added only when the URL holds no access_token= parameter yet and the
		// StringUtil.wb test on the token passes. This step opens the query string with a question
		// mark.
		if(!(url.IndexOf("access_token=") >= 0) && !(StringUtil.wb(accessToken)))
			url = url + "?access_token=" + StringUtil.wc(accessToken);

		// generate the appsecret_proof parameter if the token and client_secret are available
		if(!(StringUtil.wb(accessToken) || StringUtil.wb(clientSecret)))
	    	{
			try
			{
				// CryptoHelper.ComputeHmacSha256 derives the proof from the token and the client
				// secret. An exception from any helper in this chain is rethrown as
				// WrappedException.
				string proof = StringUtil.FP(HashEncoder.L(CryptoHelper.ComputeHmacSha256(StringUtil.FU(accessToken), StringUtil.FU(clientSecret)), 8));
				url = url + "&appsecret_proof=" + StringUtil.wc(proof);
			} catch(System.Exception ex) {
			    throw (new WrappedException(ex));
			}
	    	}

		// delete the entity
		try
		{
			string response = http.R(url);

			// Trim removes only the outer whitespace, so the body must match {"success":true}
			// character for character. A reply such as {"success": true}, with an inner space, or
			// any error JSON raises DeleteEntityException, which carries the id and the raw
			// response.
			if(!(response.Trim().Equals("{\"success\":true}")))
				throw LocalizedMessages.CreateException("DeleteEntityException", "Error attempting to delete Id {0}. {1}", new object[] { input.eo("id"), response });

		} catch(System.Exception ex) {
		    // This catch also receives the DeleteEntityException thrown just above, so callers get
		    // it wrapped rather than directly.
		    throw (new WrappedException(ex));
		}
		finally
		{
			// close any web exchange streams
			if(!http.I())
				http.O();
		}

	}


	// @return a string representing information about the procedure
	public string GetDescription()
	{
		DescriptionBuilder description = new DescriptionBuilder();
		description.DQ("<rsb:info                    desc='Delete a given entity from Facebook.'>");

		// Common inputs
		description.DQ(FacebookOperationBase.AuthSchema);
		description.DQ("<input name='ID'             desc='The id of the object you are deleting. You may only delete entities created by your app.' required='true'/>");
		description.DQ("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
		description.DQ("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
		description.DQ("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
		description.DQ("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
		description.DQ("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
		description.DQ("<input name=internalconfig#     desc='Sets an internal configuration setting.'/>");

		description.DQ("");
		description.DQ("<output name='facebook:id'     desc='The id of the status update.' />");


		description.DQ("</rsb:info>");

		string result = description.ToString();

		return result;
	}
}

}
