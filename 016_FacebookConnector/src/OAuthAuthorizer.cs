/*
 * Obtains a Facebook OAuth access token and can swap a short-lived token for a longer one. Execute
 * stores the input as Request, points the config at the token endpoint for the chosen Graph
 * version, and runs the flow through yyP.X in App or Web mode. The config's parameter bag then
 * supplies the expiry. If the token lasts less than a day and extension is asked for with a client
 * id and secret, a second form post exchanges it, and AddResult writes the returned token into
 * Request. Request is the same object as input.
 */
namespace FacebookConnector {
	///<exclude/>
	class OAuthAuthorizer: FacebookOperationBase, IOperation, IOperationHandler {
		///<exclude/>
		public string GetDescription() {
			// Builds the XML descriptor of accepted inputs and produced outputs, one fragment per
			// DQ call, closed by the final rsb:info tag.
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.DQ("<rsb:info desc='Get access token or get new access token by refresh token.'>");

			builder.DQ("<input name='Scope' desc='The specific permissions request from the user.'/>");
			builder.DQ("<input name='Extend_Access_Token' desc='Boolean indicating whether or not to automatically extend the access token. A client_id and client_secret must also be specified for this to work. Only available for OAUTH.' default='true'/>");
			builder.DQ("<input name='AuthMode' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH.' values='App,Web' def='Web'/>");
			builder.DQ("<input name='Auth_Type' desc='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.'/>");
			builder.DQ("<input name='verifier' desc='The verifier code.'/>");
			builder.DQ("<input name='client_id' desc='The client id.'/>");
			builder.DQ("<input name='client_secret' desc='The client secret'/>");
			builder.DQ("<input name='callback_url' desc='The callback URL.'/>");
			builder.DQ("<input name='grant_type' values='Code,Password,Client,Refresh' default='Code' desc='Authorization grant type.'/>");
			
			builder.DQ("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.DQ("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.DQ("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.DQ("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			builder.DQ("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			builder.DQ("<input name=internalconfig#     desc='Sets an internal configuration setting.'/>");
			
			builder.DQ("<output name='OAuthAccessToken' desc='The access token.'/>");
			builder.DQ("<output name='ExpiresIn' desc='The remaining lifetime on the access token.'/>");
			
			builder.DQ("</rsb:info>");
			string descriptor = builder.ToString();
			return descriptor;
		}
	 
		///<exclude/>
		public void Execute(ParamSource input) {
		// Request must be set first, because AddResult and every ExpiresIn and OAuthAccessToken
		// write below go through it.
		Request = input;
		yyU config = yyU.Nc(input);
		config.R("2.0");
		// An empty version input falls back to 2.2. The same version is reused for the exchange
		// URL further down, so version 3.1 gives v3.1/oauth/access_token for both requests.
		string version = !StringUtil.wb(input.eo("version")) ? input.eo("version"): "2.2";
		config.O(string.Format("https://graph.facebook.com/v{0}/oauth/access_token", version));
		config.Mx("Facebook Authorization Successful!");
		config.MH("Facebook Authorization Failed!");			
		// A missing AuthMode means Web. ToUpper makes the APP test case-insensitive, so app or App
		// also select App mode.
		string authMode = StringUtil.ia(input.eo("AuthMode"), "Web").ToUpper();

		// A state value is copied into the config's parameter bag only when one was given.
		if(!(StringUtil.wb(input.eo("state")))){
			config.cn().s("state", input.eo("state"));
			}
		
{	try {
if(authMode.Equals("APP")) {
AuthUrlCommand.G(config, input);
// App mode without a callback URL gets a local loopback address on port 33333 as the redirect
// target.
if(StringUtil.wb(input.eo("callback_url"))) {
	config.b("http://localhost:33333/");
	}
yyP.X(config, input, true, 1);
} else {		
yyP.X(config, input, true, 0);
}
	}
		catch(System.Exception ex) {string message = yD.f(config.cb(), "json", "", StringUtil.XR(ex), StringUtil.Fe(ApiPaths.ErrorMessagePaths), StringUtil.Fe(ApiPaths.ErrorCodePaths), null);
		throw new WrappedException(message);}			
			}
		// This stays 0 when the response has no expires entry, which counts as less than a day and
		// so allows an extension attempt. A non-numeric value makes int.Parse throw.
		int expiresIn = 0;
		if(config.cn().ContainsKey("expires")) {
			expiresIn = int.Parse((string)config.cn().F("expires"));
			}
		// 86400 seconds is one day, so tokens with at least that much left are reported without
		// any exchange.
		if(!(StringUtil.wb(input.eo("Extend_Access_Token"))) && expiresIn < 86400) {
			// ToLower makes true, t and 1 match in any letter case; any other text counts as off.
			string extend = input.eo("Extend_Access_Token").ToLower();
			// The exchange needs the client id and secret, so without both, or when extending is
			// turned off, nothing is requested and the token is reported as in the else branch below.
			if((extend.Equals("true") || extend.Equals("t") || extend.Equals("1")) && !(StringUtil.wb(input.eo("client_id"))) && !(StringUtil.wb(input.eo("client_secret")))) {
					UploadRequest request = new UploadRequest(input.ec());
					request.t("application/x-www-form-urlencoded");
					// The form body carries the current token from config.cH, then config.U,
					// config.P and config.z as the client id, secret and redirect URI, in that
					// order.
					request.n(string.Format("fb_exchange_token={0}&grant_type=fb_exchange_token&client_id={1}&client_secret={2}&redirect_uri={3}", StringUtil.wc(config.cH()), StringUtil.wc(config.U()), StringUtil.wc(config.P()), StringUtil.wc(config.z())));
					request.E((string.Format("https://graph.facebook.com/v{0}/oauth/access_token", version)));

				JsonResultProcessor processor = new JsonResultProcessor(input);
				// Registers this object as the IOperationHandler; its AddResult copies the
				// returned access_token into Request.
				processor.K((IOperationHandler)(this));
				processor.R(request.H(), new ParameterBag(), "/json", true);
				// After an exchange the reported lifetime is a fixed 5184000 seconds, which is 60
				// × 86400, or sixty days.
				Request.TS("ExpiresIn", "5184000");
			} else {
				Request.TS("ExpiresIn", "3600");
				Request.TS("OAuthAccessToken", config.cH());
			}
		} else {
			Request.TS("ExpiresIn", "3600");
			Request.TS("OAuthAccessToken", config.cH());
		}
		
		// Runs after every branch above. An expires entry in the bag overwrites the ExpiresIn set
		// earlier, so expires 7200 replaces 5184000 or 3600 with 7200.
		ParameterBag parameters = config.cn();
		if(parameters != null && parameters.X() > 0) {
			KeyEnumerator keys = parameters.O();
			while (keys.DD()) {
				string key = (string) keys.De();
				if(key.Equals("expires"))
					input.TS("ExpiresIn", (string) parameters.F(key));
			}
		}
	 	Request.ea();
		}

		///<exclude/>
		public void AddResult(ParamSource result) {
			 Request.TS("OAuthAccessToken", result.eu().eZ("access_token"));
		}

	}
}
