using System;

using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// The stored procedure used to acquire an authentication URL to use in an SSO procedure, such as Facebook OAuth.
  /// </summary>
  ///
  internal class FacebookGetAuthUrl : PagedQueryBase, IOperation {
    /// <summary>
    /// Returns XML for the procedure.  Used to generate the aggregate information for the procedure.
    /// </summary>
    ///
    public string GetDescription() {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.DQ("<rsb:info    desc='Gets an AuthURL from " + "Facebook" + ". You will request the auth token from this URL.'>");
      sb.DQ("<input name='CallbackUrl' description='The URL the user will be redirected to after authorizing your application. This value must match the Site URL and App Domain in the Facebook app settings.'/>");
      // When no Permissions input is given, this default scope list is what gets requested.
      sb.DQ("<input name='Permissions' description='A comma-separated list of permissions to request from the user. Please check the " + "Facebook" + " API for a list of available permissions.'  default='" + "user_events,user_status,user_birthday,user_photos,user_videos,user_likes,user_about_me,user_education_history,user_hometown,user_location,user_relationships,user_relationship_details,user_religion_politics,user_website,user_work_history,user_tagged_places,read_insights,publish_actions,manage_pages,ads_read,user_posts,publish_pages,business_management,instagram_basic,instagram_manage_insights'/>");
      sb.DQ("<input name='AuthType'    description='An optional parameter to pass " + "Facebook" + ". Set the value to rerequest to request the same permissions again if the user declined some of them.' />");
      sb.DQ("<output name='URL' desc='The authorization URL, entered into a Web browser to obtain the verifier token and authorize your app.'/>");
      sb.DQ("</rsb:info>");
      return sb.ToString();
    }

    /// <summary>
    /// Runs the stored procedure.
    /// </summary>
    ///
    /// <param name="procedureParams">
    /// Parameter information for the procedure.  Specifying all XML params ensures that the results are 
    /// properly updated as output parameters.
    /// </param>
    ///
    public void Execute(ParamSource procedureParams) {
      Configure(procedureParams, false);

      // Only a non-empty CallbackUrl is stored, and it is stored with a trailing slash appended.
      if (!String.IsNullOrEmpty(procedureParams.eo("CallbackUrl"))) {
        // Store the adjusted callback URL. This will be used instead of the Facebook default redirect URL when doing authentication.
        string temp = PagedQueryBase.EnsureTrailingSlash(procedureParams.eo("CallbackUrl"));
        Params.rB("callback_url", temp);
      }
      Params.rB("auth_type", procedureParams.eo("AuthType"));
      Params.rB("scope", procedureParams.eo("Permissions"));
      Params.rB("state", procedureParams.eo("State"));

      // Failures while building the URL are rethrown wrapped, as in the token procedure.
      try {
        ((IRequestExecutor)procedureParams).Tr(new AuthUrlCommand(), Params);
      }
      catch (Exception ex) {
        throw new WrappedException(ex);
      }
    }
  }
}
