/*
 * Fills an operation's input row with OAuth settings taken from the stored "_connection" row. The
 * ConnectionStore comes from the context's "language.service" entry; when it yields no connection,
 * the target is left unchanged. Otherwise the connection object is copied across. Each OAuth field
 * is filled from the connection where its target value meets Op and the connection's value does
 * not, and extra parameters are parsed from OAuthParams. Finally, the target and the connection
 * are passed together to OperationUtils.Ah.
 */
using System;
using System.Linq;
using System.Resources;
using System.Data.CData.JSON;

using System.Net.Sockets;

namespace JsonOperations
{
  /// <summary>
  /// Copies OAuth settings from the connection object into the operation's inputs.
  /// </summary>
  internal class OAuthConnectionCopier
  {


         public static void CopyOAuthSettings(ICommandContext  context, DataRow2  target)
       	 {
                      ConnectionStore store=(ConnectionStore)context.Pm("language.service");
      		
      		// check to see if there's a connectionobject
      		DataRow2 connection=store.On("_connection");
      		
      		// With no connection, nothing is copied and no OAuthVersion default is applied.
      		if(connection!=null) {
      			
      			// connectionobject is copied unconditionally, replacing any value the target
      			// already holds.
      			target.Wj("connectionobject", connection.PG("connectionobject"));
      			
      			// if OAuthVersion not set through input parameters, get it from conn obj 
      			if(OperationUtils.Op(target.PG("OAuthVersion")) && !OperationUtils.Op(connection.PG("OAuthVersion"))) {  // has value in conn obj but does not have value from input params
      				// If the target's OAuthVersion meets Op, the connection's value is used unless
      				// that also meets Op, in which case "1.0" is written.
      				target.Wj("OAuthVersion", connection.PG("OAuthVersion"));
      				}
      			else if( OperationUtils.Op(target.PG("OAuthVersion")) )  {
      		// default to OAuth 1.0
      		target.Wj("OAuthVersion", "1.0");	
      	}

      			
      			// Each field below follows one rule: the connection value is written only where Op
      			// holds for the target's value and not for the connection's, so a value given as
      			// input is kept.
      			if(OperationUtils.Op(target.PG("OAuthAccessToken")) && !OperationUtils.Op(connection.PG("OAuthAccessToken"))) {
      				target.Wj("OAuthAccessToken", connection.PG("OAuthAccessToken"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthRefreshToken")) && !OperationUtils.Op(connection.PG("OAuthRefreshToken"))) {
      				target.Wj("OAuthRefreshToken", connection.PG("OAuthRefreshToken"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthAccessTokenSecret")) && !OperationUtils.Op(connection.PG("OAuthAccessTokenSecret"))) {
      				target.Wj("OAuthAccessTokenSecret", connection.PG("OAuthAccessTokenSecret"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthClientId")) && !OperationUtils.Op(connection.PG("OAuthClientId"))) {
      				target.Wj("OAuthClientId", connection.PG("OAuthClientId"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthClientSecret")) && !OperationUtils.Op(connection.PG("OAuthClientSecret"))) {
      				target.Wj("OAuthClientSecret", connection.PG("OAuthClientSecret"));
      				}
      				
      			if(OperationUtils.Op(target.PG("CallbackUrl")) && !OperationUtils.Op(connection.PG("CallbackUrl"))) {
      				target.Wj("CallbackUrl", connection.PG("CallbackUrl"));
      				}	
      				
      			if(OperationUtils.Op(target.PG("OAuthAuthorizationUrl")) && !OperationUtils.Op(connection.PG("OAuthAuthorizationUrl"))) {
      				target.Wj("OAuthAuthorizationUrl", connection.PG("OAuthAuthorizationUrl"));
      				}	
      			
      			if(OperationUtils.Op(target.PG("OAuthAccessTokenUrl")) && !OperationUtils.Op(connection.PG("OAuthAccessTokenUrl"))) {
      				target.Wj("OAuthAccessTokenUrl", connection.PG("OAuthAccessTokenUrl"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthRefreshTokenUrl")) && !OperationUtils.Op(connection.PG("OAuthRefreshTokenUrl"))) {
      				target.Wj("OAuthRefreshTokenUrl", connection.PG("OAuthRefreshTokenUrl"));
      				}
      				
      			if(OperationUtils.Op(target.PG("OAuthRequestTokenUrl")) && !OperationUtils.Op(connection.PG("OAuthRequestTokenUrl"))) {
      				target.Wj("OAuthRequestTokenUrl", connection.PG("OAuthRequestTokenUrl"));
      				}
      				
      			// set other op options
      			
      			if(!OperationUtils.Op(connection.PG("OAuthParams"))) {
      	
      				String[] pairs=OperationUtils.bL(connection.PG("OAuthParams"), ",");
      				
      				for(int index=0; index<pairs.Length; ++index) {
      				
      					// each parameter must contain '=' that is not its last character
      					if(!(pairs[index].IndexOf("=")!=-1 && pairs[index].IndexOf("=")!=pairs[index].Length-1)) {  
      						// An entry is rejected when it has no '=' or when its first '=' is its
      						// last character; "=x" passes, giving an empty name range.
      						throw new OperationException("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
      				}
      				
      				String pair = pairs[index];
      				
      				// Only the first '=' divides the entry: for "a=b=c", the name range is 0 to 1
      				// and the value range is 2 to 5.
      				String name = PathHelper.o(pair,0,pairs[index].IndexOf("="));
      			
      				String value = PathHelper.o(pair,pairs[index].IndexOf("=")+1, pairs[index].Length);
      				
      				// An OAuthParam: entry on the target for which Op is false is left as it is.
      				if(OperationUtils.Op(target.PG("OAuthParam:" + name))) { target.Wj("OAuthParam:" + name, value); } // only add param if not already in input params
                      }
                  }      
      			
      			if(OperationUtils.Op(target.PG("GrantType")) && !OperationUtils.Op(connection.PG("OAuthGrantType"))) {
      				// The connection key OAuthGrantType feeds the target's GrantType, upper-cased.
      				target.Wj("GrantType", connection.PG("OAuthGrantType").ToUpper());
      				}				
                      
                      // This runs last, after all of the fields above have been filled.
                      OperationUtils.Ah(target, connection);
                  }
          }

  }

}
