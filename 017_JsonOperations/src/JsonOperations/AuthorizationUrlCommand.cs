using System;

namespace JsonOperations
{
	/// <summary>
	/// MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL: the URL where the user grants the app access
	/// (OAuth 2.0: OAuthAuthorizationUrl with client_id, redirect_uri, response_type=code, scope,
	/// state).
	/// </summary>
	internal class AuthorizationUrlCommand : ICommand
	{
		public string Describe()
		{
			return "<rsb:info desc='Gets the authorization URL that the user opens to grant the app access.'><input name='OAuthAuthorizationUrl' desc='The authorization URL of the service.'/><input name='OAuthClientId' desc='The client Id.'/><input name='CallbackUrl' desc='The redirect URL.'/><input name='Scope' desc='The scope of the access.'/><input name='State' desc='Any value the callback should get back.'/><output name='URL' desc='The URL to open.'/></rsb:info>";
		}

		public void Execute(ICommandContext context)
		{
			DataRow2 request = context.PV();
			request.Pj(context.Ph());
			// The inputs are copied in before the connection's OAuth settings are applied.
			OAuthConnectionCopier.CopyOAuthSettings(context, request);
			string url = request.PG("OAuthAuthorizationUrl");
			if (OperationUtils.Op(url))
				throw new OperationException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
			PathBuilder query = new PathBuilder();
			// client_id is always sent, empty when OAuthClientId is unset. The other parameters
			// are sent only when given.
			query.dX("response_type=code&client_id=").dX(OAuthFlow.PercentEncode(request.PG("OAuthClientId")));
			if (!OperationUtils.Op(request.PG("CallbackUrl")))
				query.dX("&redirect_uri=").dX(OAuthFlow.PercentEncode(request.PG("CallbackUrl")));
			if (!OperationUtils.Op(request.PG("Scope")))
				query.dX("&scope=").dX(OAuthFlow.PercentEncode(request.PG("Scope")));
			if (!OperationUtils.Op(request.PG("State")))
				query.dX("&state=").dX(OAuthFlow.PercentEncode(request.PG("State")));
			context.We("URL", url + (url.IndexOf('?') >= 0 ? "&" : "?") + query.ToString());
			context.PO();
		}
	}
}
