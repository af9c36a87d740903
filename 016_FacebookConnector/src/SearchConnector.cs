/*
 * Runs a Graph API insights query, either at a URL the caller supplies or at one built from ID, or
 * from Target, InsightName and Period. Execute builds the URL and appends the access token, plus
 * an appsecret_proof when a client secret is given. It then sets how results are aggregated and
 * hands the URL to ExecuteInsightsRequest. BuildQueryString joins the optional metric, period,
 * since and until parameters.
 */
namespace FacebookConnector {
	///<exclude/>
	class SearchConnector: InsightsOperationBase, IOperation {
		///<exclude/>
		public string GetDescription() {
			// Describes the inputs and the wildcard output as one XML descriptor, inserting the
			// shared auth and date-range schema fragments from FacebookOperationBase.
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.DQ("<rsb:info                    desc='Performs a generic search on a given type.'>");
			builder.DQ(FacebookOperationBase.AuthSchema);
builder.DQ("<input name='URL'            desc='Setting a URL will cause the search to ignore all other inputs. A search will be performed exclusively with the passed URL. For example, a url returned as nextpage or prevpage could be used here.' />");
builder.DQ("<input name='ID'             desc='The unique identifier for an entity.' />");
builder.DQ("<input name='Period'         desc='The period of the insight - in case no id is specified.' />");
builder.DQ("<input name='Target'         desc='The target of the insight - in case no id is specified.' />");
builder.DQ("<input name='InsightName'    desc='The name of the insight - in case no id is specified.' />");
builder.DQ("<input name='IsApp'          desc='A boolean indicating if the target is an app.' default='false' />");
builder.DQ("<input name='Limit'          desc='The maximum number of results to return per page.' default='100' />");
			builder.DQ(FacebookOperationBase.DateRangeSchema);
			builder.DQ("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.DQ("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.DQ("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.DQ("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			builder.DQ("<input name=internalconfig#     desc='Sets an internal configuration setting.'/>");

			builder.DQ("");
			builder.DQ("<output name='facebook:*'     desc='Output will be dependent upon the search.' />");
			builder.DQ("</rsb:info>");
			string descriptor = builder.ToString();
			return descriptor;
		}

		///<exclude/>
		protected internal string Path = "";
		///<exclude/>
		protected internal string Suffix = "";
		///<exclude/>
		protected internal bool IsPaged = false;

		///<exclude/>
		public void Execute(ParamSource input) {
			Request = input;
bool isApp = StringUtil.s(input.eo("IsApp"), false);
bool isVideo = StringUtil.s(input.eo("IsVideo"), false);
string url = input.eo("URL");
// A given URL is used as is, and none of the ID, target or date inputs are read in that case.
if (StringUtil.wb(url)) {				
	string id = input.eo("ID");
	if (StringUtil.wb(id)) {
		// Without an ID, all three of Target, Period and InsightName are required; any one of them
		// empty throws GetInsightException.
		if (!(!StringUtil.wb(input.eo("Target")) && !StringUtil.wb(input.eo("Period")) && !StringUtil.wb(input.eo("InsightName")))) {
			throw LocalizedMessages.CreateException("GetInsightException", "To retrieve an insights, you must specify the target, insight name, and period.");	
		}
		string insightsPath = "/insights";
		// IsApp wins over IsVideo when both are true. With neither, the plain insights edge is
		// used, so Target 123 gives 123/insights.
		if (isApp) {
			insightsPath = "/app_insights";
		} else if (isVideo) {
			insightsPath = "/video_insights";
		}
		id = input.eo("Target") + insightsPath;	
	}
	ParameterBag query = new ParameterBag();
	// These filters are added whenever present, also when an ID was given. The dates go through
	// ToUnixTimestamp first.
	if (!StringUtil.wb(input.eo("InsightName"))) query.s("metric", input.eo("InsightName"));
	if (!StringUtil.wb(input.eo("Period"))) query.s("period", input.eo("Period"));
	if (!StringUtil.wb(input.eo("Fromdatetime"))) query.s("since", ToUnixTimestamp(input.eo("Fromdatetime")));
	if (!StringUtil.wb(input.eo("ToDateTime"))) query.s("until", ToUnixTimestamp(input.eo("ToDateTime")));
	// With parameters, the id gets a trailing /? and the query. For example, version 2.2, id
	// 123/insights and metric page_views give v2.2/123/insights/?metric=page_views. Without any
	// parameters, the bare id follows the version.
	if (query.X() > 0) {
		url = string.Format("https://graph.facebook.com/v{0}/", input.eo("Version")) + id + "/?" + BuildQueryString(query);
	} else {
		url = string.Format("https://graph.facebook.com/v{0}/", input.eo("Version")) + id;
	}
}

					string accessToken = input.eo("AccessToken");
					string clientSecret = input.eo("client_secret");

					// The token is appended only when it is set and the URL does not already
					// contain access_token=. It uses ? or & depending on whether the URL already
					// has a query.
					if(!(url.IndexOf("access_token=") >= 0) && !(StringUtil.wb(accessToken))) {
						url += url.IndexOf("?") == -1 ? "?" : "&";
						url = url + "access_token=" + StringUtil.wc(accessToken);
					}

					// A proof needs both the token and the client secret. It is an HMAC-SHA256
					// over their bytes, encoded by HashEncoder.L and StringUtil.FP.
					if (!(StringUtil.wb(accessToken)) && !(StringUtil.wb(clientSecret))) {
						try {
							string proof = StringUtil.FP(HashEncoder.L(CryptoHelper.ComputeHmacSha256(StringUtil.FU(accessToken), StringUtil.FU(clientSecret)), 8));
							url = url + "&appsecret_proof=" + StringUtil.wc(proof);
						} catch (System.Exception ex) {
							// Any failure while computing the proof surfaces as a WrappedException
							// around the original exception.
							throw new WrappedException(ex);
						}
					}
// App insights aggregate rows under /json/data only. Other targets also aggregate each row's
// /values field.
if(isApp)
		SetAggregatePath("/json/data");
else {
		AddAggregateField("/values");
		SetAggregatePath("/json/data");
}
ExecuteInsightsRequest(input, url);}

	 /// <summary>
	 /// Joins entries as key=value pairs separated by &amp;, in the bag's enumeration order, with
	 /// values written as given.
	 /// </summary>
	 private string BuildQueryString(ParameterBag parameters) {
	 DescriptionBuilder builder = new DescriptionBuilder();
	 KeyEnumerator keys = parameters.O();
	 while (keys.DD()) {
	 string key = (string) keys.De();
	 builder.DQ(key);
	 builder.DQ("=");
	 builder.DQ(parameters.F(key));
	 builder.DQ("&");
	 }
	// Every pair ends with &, so dropping the last character removes the trailing one. The only
	// caller checks query.X() > 0 first.
	string queryString = builder.ToString().Substring(0, builder.Y() - 1);
	 return queryString;
	 }
	}
}
