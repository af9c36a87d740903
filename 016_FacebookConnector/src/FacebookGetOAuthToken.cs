using System;

using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// Handles the acquisition of an OAuth token for use in subsequent requests in an SSO procedure, 
  /// such as OAuth.
  /// </summary>
  ///
  internal class FacebookGetOAuthToken : PagedQueryBase, IOperation {
    ///<summary>
    ///  Returns XML or the procedure.  Used to generate the aggregate information for this stored procedure.
    ///</summary>
    ///
    public string GetDescription() {
      DescriptionBuilder sb = new DescriptionBuilder();
      // The inputs and outputs declared here are the parameters that Execute reads and writes.
      // Renaming one on only one side breaks the procedure.
      sb.DQ("<rsb:info                     desc='Gets the OAuthToken from " + "Facebook" + ".'>");
      sb.DQ("<input name='AuthMode'        description='The authentication mode to use. Select App for getting authentication tokens via a Windows forms app. Select Web for getting authentication tokens via a Web app.' />");
      sb.DQ("<input name='AuthType'        description='An optional parameter to pass " + "Facebook" + ". Set the value to rerequest to request the same permissions again if the user declined some of them.' />");
      sb.DQ("<input name='Permissions'     description='A comma-separated list of permissions to request from the user. Please check the " + "Facebook" + " API for a list of available permissions.'/>");
      sb.DQ("<input name='CallbackUrl'     description='The URL the user will be redirected to after authorizing your application. Only needed when the AuthMode is Web. Note that this must match the Site URL and App Domain you have specified in your Facebook app settings.'/>");
      sb.DQ("<input name='Verifier'        description='The verifier returned from " + "Facebook" + " after the user has authorized your app to have access to their data. This value will be returned as a parameter to the callback URL in GetAuthURL.'/>");
      sb.DQ("<output name='oauthaccesstoken'    description='The access token used for communication with " + "Facebook" + ".'/>");
      sb.DQ("<output name='ExpiresIn'           description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>");
      sb.DQ("</rsb:info>");
      return sb.ToString();
    }
    ///<summary>
    ///  Runs the stored procedure.
    ///</summary>
    ///
    ///<param name="procedureParams">
    ///  Parameter information for the procedure.  Specifying all XML params ensures that the results are 
    ///  properly updated as output parameters.
    ///</param>
    public void Execute(ParamSource procedureParams) {
      Initialize(procedureParams);

      // An empty CallbackUrl leaves callback_url unset, so the default redirect applies. A given
      // URL is stored with a trailing slash appended.
      if (!String.IsNullOrEmpty(procedureParams.eo("CallbackUrl"))) {
        // Store the adjusted callback URL. This will be used instead of the Facebook default redirect URL when doing authentication.
        string temp = PagedQueryBase.EnsureTrailingSlash(procedureParams.eo("CallbackUrl"));
        Params.rB("callback_url", temp);
      }
      // AuthType, Permissions and State are passed on even when they are empty.
      Params.rB("auth_type", procedureParams.eo("AuthType"));
      Params.rB("Scope", procedureParams.eo("Permissions"));
      Params.rB("state", procedureParams.eo("State"));

      // An access token already present returns it as the output together with the persisted
      // expiry, and no OAuth exchange is made.
      if (!String.IsNullOrEmpty(Params.eZ("AccessToken"))) {
        // re-use previously obtained access token
        procedureParams.TS("ExpiresIn", Connection.GetConnectionProperty("_persist_oauthexpiresin"));
        procedureParams.TS("oauthaccesstoken", Params.eZ("AccessToken"));
        procedureParams.ea();
        return;
      }
      // The connection's Permissions replace the procedure's Permissions as the scope only when
      // InitiateOAuth is GETANDREFRESH or TRUE. An empty Permissions property, or the value all,
      // keeps the procedure input.
      if (!String.IsNullOrEmpty(Connection.GetConnectionProperty("initiateoauth")) && (StringUtil.id(Connection.GetConnectionProperty("initiateoauth"), "getandrefresh") || StringUtil.id(Connection.GetConnectionProperty("initiateoauth"), "true"))) {
        // With InitiateOAuth set to GETANDREFRESH or TRUE, request the permissions of the connection
        if (!String.IsNullOrEmpty(Connection.GetConnectionProperty("Permissions")) && !StringUtil.id(Connection.GetConnectionProperty("Permissions"), "all")) {
          Params.rB("Scope", Connection.GetConnectionProperty("Permissions"));  // Change the scope that was used to get the token.
        }
      }

      // Any failure of the exchange is rethrown wrapped, so callers see a single exception type.
      try {
        ((IRequestExecutor)procedureParams).Tr(new OAuthAuthorizer(), Params);
      }
      catch (Exception ex) {
        throw new WrappedException(ex);
      }
    }
  }
}
