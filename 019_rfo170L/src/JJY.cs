/*
 * Builds a Salesforce OAuth 2.0 user-authorization URL. R returns the fixed XML description of the
 * inputs and the single url output. V reads those inputs from j and configures the Jml made by
 * Jml.Og(j) with version "2.0", an authorize endpoint, the client id and the callback. It adds
 * scope and state only when they are given, then writes the composed URL under "url".
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace rfo170L
{
	internal class JJY : cm
	{
	public string R()
	{
		crZ xml = new crZ();
		xml.FV("<rsb:info desc='Generate user authorization url.'>");
		xml.FV("<ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/>");
		xml.FV("<input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/>");
		xml.FV("<input name='oauth_client_id' desc='The client id.' required='true'/>");
		xml.FV("<input name='callbackurl' desc='The place to return the user after authorization is complete.'/>");
		xml.FV("<input name='scope' desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/>");
		xml.FV("<input name='state' desc='Any value that you wish to be sent with the callback.'/>");
		xml.FV("<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type.'/>");
		xml.FV("<output name='url' desc='The URL used to be user authorization.'/>");
		xml.FV("</rsb:info>");
		
		
		String sXML = xml.ToString();
		
		return sXML;
	}
	public void V(cQo j)
	{
		string LoginURL = j.WY("LoginURL");
				
		rfo170L.Jml op = rfo170L.Jml.Og(j);
			op.U("2.0");
		// The test authorize endpoint is used only when po.eX(LoginURL) is false and the
		// lower-cased LoginURL contains the test host name, so a test host written in any letter
		// case selects it; every other value goes to the production endpoint.
		if (rfo170L.po.eX(LoginURL) || (!LoginURL.ToLower().Contains("test.salesforce.com")))
			op.g("https://login.salesforce.com/services/oauth2/authorize");
		else
			op.g("https://test.salesforce.com/services/oauth2/authorize");
		op.y(j.WY("oauth_client_id"));
		op.M(j.WY("callbackurl"));
		string scope = j.WY("scope");
		if (!rfo170L.po.eX(scope))
			op.dd().N("scope", scope);
		string state = j.WY("state");
		if (!rfo170L.po.eX(state))
			op.dd().N("state", state);
		
		j.TR("url", rfo170L.Jme.i(op, j, true));
		j.WD();
	}
}
}
