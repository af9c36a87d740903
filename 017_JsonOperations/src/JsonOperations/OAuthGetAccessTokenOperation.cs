using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;
using System.Resources;
using System.Data.CData.JSON;

using System.Net;
using System.IO;
using System.Net.Sockets;

namespace JsonOperations
{
  /// <summary>
  /// Gets an OAuth access token, or a new one from a refresh token.
  /// </summary>
  internal class OAuthGetAccessTokenOperation: ICommand {
  		
           /// 
               /// @sbcs.meta@
               /// <rsb:info desc="For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token."><ns name="http://www.melmetro.com/ns?OauthOps/v2/"/>
               /// &mm_access_token_desc;
               /// &mm_refresh_token_desc;
               /// &mm_expires_in_desc;
               /// &mm_oauth_param_desc;
               /// <input name="AuthMode"                 desc="The OAuth authentication flow. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app." def="APP"/>
               /// <input name="OAuthAccessTokenUrl"      desc="The URL where the request for the access token is made. In OAuth 1.0, the authorized request token is exchanged for the access token." />
               /// <input name="Verifier"                 desc=" The verifier code obtained when the user grants permissions to your app. In the OAuth 2.0 code grant type, the verifier code is located in the code query string parameter of the callback URL. In OAuth 1.0, the verifier is located in the oauth_verifier query string parameter of the callback URL."/>
               /// <input name="OAuthVersion"             desc="The OAuth version."  values="1.0,2.0"/>
               /// <input name="OAuthClientId"            desc="The client Id obtained when you register an application. Also called a consumer key."/>
               /// <input name="OAuthClientSecret"        desc="The client secret obtained when you register an application. Also called a consumer secret."/>
               /// <input name="OAuthRefreshToken"        desc="A token that may be used to obtain a new access token."/>
               /// <input name="CallbackUrl"              desc="The URL to be used as a trusted redirect URL, where the user will return with the token that verifies that they have granted your app access. This value must match the callback URL you specify when you register an app. Note that your data source may additionally require the port." />
               /// <input name="OtherOptions"             desc="Other options to control the behavior of OAuth."/>
               /// <input name="OAuthParam:*"             desc="Other parameters."/>
               /// <input name="OAuthAuthorizationUrl"    desc="The URL where the user logs into the service and grants permissions to the application. In OAuth 1.0, if permissions are granted the request token is authorized."/>
               /// <input name="OAuthAccessToken"         desc="The request token. OAuth 1.0 only."/>
               /// <input name="OAuthAccessTokenSecret"   desc="The request token secret. OAuth 1.0 only."/>
               /// <input name="SignMethod"               desc="The signature method used to calculate the signature for OAuth 1.0." values="HMAC-SHA1,PLAINTEXT" default="HMAC-SHA1" />
               /// <input name="OAuthRequestTokenUrl"     desc="The URL where the request for the request token is made. OAuth 1.0 only. Required for OAuth 1.0. "/>
               /// <input name="Cert"                     desc="Path for the PFX personal certificate file. OAuth 1.0 only." />
               /// <input name="CertPassword"             desc="Personal certificate password. OAuth 1.0 only." />
               /// <input name="GrantType"                desc="Authorization grant type. OAuth 2.0 only." values="CODE,PASSWORD,CLIENT,REFRESH" default="CODE" />
               /// <input name="PostData"                 desc="The HTTP POST data."/>
               /// <input name="timeout"           desc="The timeout, in seconds, for the operation to complete. Zero (0) means no timeout." default="60" />
               /// <input name="proxy_server"      desc="The IP address or host name of the proxy server used for the request." source="proxy_server" />
               /// <input name="proxy_auto"        desc="Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java." source="proxy_auto" value="TRUE,FALSE" default="FALSE" />
               /// <input name="proxy_port"        desc="The port number of the proxy server." source="proxy_port" />
               /// <input name="proxy_user"        desc="The user ID used to authenticate with the proxy server." source="proxy_user" />
               /// <input name="proxy_password"    desc="The password used to authenticate with the proxy server." source="proxy_password" />
               /// <input name="proxy_authscheme"  desc="The authentication scheme of the proxy server."  values="BASIC, DIGEST, PROPRIETARY, NONE, NTLM" def="BASIC" />
               /// <input name="proxy_authtoken"   desc="The proxy authentication token." />
               /// <input name="proxy_ssltype"     desc="The SSL type of the proxy server."  values="AUTO, ALWAYS, NEVER, TUNNEL" def="AUTO"/>
               /// <input name="firewall_server"   desc="The IP address or host name of the firewall." source="firewall_host" />
               /// <input name="firewall_port"     desc="The port number of the firewall." source="firewall_port" />
               /// <input name="firewall_user"     desc="The user ID used to authenticate with the firewall." source="firewall_user" />
               /// <input name="firewall_password" desc="The password used to authenticate with the firewall." source="firewall_password" />
               /// <input name="firewall_type"     desc="The type of the firewall." values="NONE,TUNNEL,SOCKS4,SOCKS5" source="firewall_type" default="NONE"/>
               /// <input name="logfile"                   desc="Specifies a file where the request and response XML are logged."/>
               /// <output name="OAuthAccessToken"        desc="The access token."/>
               /// <output name="OAuthAccessTokenSecret"  desc="The access token secret."/>
               /// <output name="OAuthRefreshToken"       desc="A token that may be used to obtain a new access token."/>
               /// <output name="ExpiresIn"               desc="The remaining lifetime on the access token."/>
               /// <output name="OAuthParam:*"            desc="Other parameters sent from the server."/>
               /// </rsb:info>
               /// @sbcs.meta@
               /// 
  	public String Describe(){
              String definition="<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'><ns name=http://www.melmetro.com/ns?OauthOps/v2/><input name='AuthMode'                 desc='The OAuth authentication flow. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='APP'/><input name='OAuthAccessTokenUrl'      desc='The URL where the request for the access token is made. In OAuth 1.0, the authorized request token is exchanged for the access token.' /><input name='Verifier'                 desc=' The verifier code obtained when the user grants permissions to your app. In the OAuth 2.0 code grant type, the verifier code is located in the code query string parameter of the callback URL. In OAuth 1.0, the verifier is located in the oauth_verifier query string parameter of the callback URL.'/><input name='OAuthVersion'             desc='The OAuth version.'  values='1.0,2.0'/><input name='OAuthClientId'            desc='The client Id obtained when you register an application. Also called a consumer key.'/><input name='OAuthClientSecret'        desc='The client secret obtained when you register an application. Also called a consumer secret.'/><input name='OAuthRefreshToken'        desc='A token that may be used to obtain a new access token.'/><input name='CallbackUrl'              desc='The URL to be used as a trusted redirect URL, where the user will return with the token that verifies that they have granted your app access. This value must match the callback URL you specify when you register an app. Note that your data source may additionally require the port.' /><input name='OtherOptions'             desc='Other options to control the behavior of OAuth.'/><input name='OAuthParam:*'             desc='Other parameters.'/><input name='OAuthAuthorizationUrl'    desc='The URL where the user logs into the service and grants permissions to the application. In OAuth 1.0, if permissions are granted the request token is authorized.'/><input name='OAuthAccessToken'         desc='The request token. OAuth 1.0 only.'/><input name='OAuthAccessTokenSecret'   desc='The request token secret. OAuth 1.0 only.'/><input name='SignMethod'               desc='The signature method used to calculate the signature for OAuth 1.0.' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' /><input name='OAuthRequestTokenUrl'     desc='The URL where the request for the request token is made. OAuth 1.0 only. Required for OAuth 1.0. '/><input name='Cert'                     desc='Path for the PFX personal certificate file. OAuth 1.0 only.' /><input name='CertPassword'             desc='Personal certificate password. OAuth 1.0 only.' /><input name='GrantType'                desc='Authorization grant type. OAuth 2.0 only.' values='CODE,PASSWORD,CLIENT,REFRESH' default='CODE' /><input name='PostData'                 desc='The HTTP POST data.'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=logfile                   desc='Specifies a file where the request and response XML are logged.'/><output name='OAuthAccessToken'        desc='The access token.'/><output name='OAuthAccessTokenSecret'  desc='The access token secret.'/><output name='OAuthRefreshToken'       desc='A token that may be used to obtain a new access token.'/><output name='ExpiresIn'               desc='The remaining lifetime on the access token.'/><output name='OAuthParam:*'            desc='Other parameters sent from the server.'/></rsb:info>";return definition;
          }
          
		
         public void Execute(ICommandContext  context){
              DataRow2 request=context.PV();
      		request.Pj(context.Ph());
      		
      		OAuthConnectionCopier.CopyOAuthSettings(context,request);
      		OAuthFlow.o(request);
      		
      		
      		
      		// the access token URL is required
      		if(OperationUtils.Op(request.PG("OAuthAccessTokenUrl"))) { throw new OperationException("OAuthOps","The attribute OAuthAccessTokenUrl is required by GetAccessToken."); }
      		OAuthClient client=OAuthClient.oR(request);
      		client.of(context);
      		
            ObjectDictionary responseParams=client.sm();
      		ObjectDictionary extraParams=OperationUtils.Ar(request, "OAuthParam:*");
      		KeyEnumerator keys=responseParams.R();
      		
      		while(keys.db()){
      			
      			if(extraParams==null) { extraParams=new ObjectDictionary(); } // initialize the auth params
      			Object key=keys.de();
      				if(!extraParams.ContainsKey(key)) {
      					extraParams.Y(key, responseParams.q(key));
      				}
      			// check if the map doesn't already contain the key; if not then add it.
      		}
      		
           	client.uu(extraParams);
      		
      		String grantType=client.ss();
      	
      		if(PathHelper.q(grantType, "client") && OperationUtils.Op(client.sr()) && OperationUtils.Op(client.XO())) {
      			client.uv("useBasicAuthToGetToken");	//use basic authorization to get the token
      		}
      		
      		String authMode=OperationUtils.bQ(context.PO("AuthMode"), "Web").ToUpper();
      		
      		if(authMode.Equals("APP") && !PathHelper.q(grantType, "client")) {
      			if(IsHttpContextAvailable()) { throw new OperationException("OAuth", "HTTP context should be null when App mode is set."); }		
      			OAuthFlow.S(client, context, true, 1);	//request the access token
      		} else {
      			OAuthFlow.S(client, context, true, 0);	//request the access token
                      }
                      
      		if(!OperationUtils.Op(client.sO())) {
      			context.We("OAuthAccessToken", client.sO());
      		}
      		
      		if(!OperationUtils.Op(client.sP())) {
      			context.We("OAuthAccessTokenSecret",client.sP());
      		}
      		KeyEnumerator responseKeys=client.sm().R();
      		while(responseKeys.db()){
      			
      			  String name=(String)responseKeys.de();
      			  if(PathHelper.q(name, "expires_in")) {
      			  	context.We("ExpiresIn", (String)client.sm().q(name));
      			  } else if(PathHelper.q(name, "refresh_token")) {
      			  	context.We("OAuthRefreshToken", (String)client.sm().q(name));
      			  } else {
      			  	context.We("OAuthParam:" + name, (String)client.sm().q(name));
                      }
             }
      		
  			context.PO();
          }
          
          
          private bool IsHttpContextAvailable() {
              
      		try {
      		System.Reflection.Assembly webAssembly=System.Reflection.Assembly.LoadWithPartialName("System.Web");
      		byte[] token=webAssembly.GetName().GetPublicKeyToken();
      		
      		System.Text.StringBuilder builder=new System.Text.StringBuilder();
      		for (int index=0; index<token.Length; ++index){
      			builder.Append(token[index].ToString("x2"));
                      }
      		
            	string typeName="System.Web.HttpContext, System.Web, Version="+System.Environment.Version.Major+"."+System.Environment.Version.Minor+".0.0, Culture=neutral, PublicKeyToken="+builder.ToString();
                  System.Type contextType=System.Type.GetType(typeName);
      			System.Reflection.PropertyInfo currentProperty=contextType.GetProperty("Current");
      			object current=currentProperty.GetValue(null, null);		//no args
      			return current!=null;
      			} catch (System.Exception) {
                      return false;
                      }
          }

  }

}
