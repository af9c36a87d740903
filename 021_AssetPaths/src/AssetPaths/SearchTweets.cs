/*
 * Runs a tweet search with a GET to search/tweets and emits one row per status from the
 * /json/statuses array. Search validates the required searchterms input, reads the optional inputs
 * into locals, and maps each non-empty one onto the matching API argument, renaming searchterms to
 * q and min_id to since_id. Paging follows the timeline scheme: SetNextPage stores each row's id
 * minus one as nextpage, and a later call sends it back as nextpagetoken in place of max_id.
 */
using System;

namespace AssetPaths
{
	class SearchTweets : ApiOperation, IOperation, IPagedOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try {
				try {
					Search(cxnLifeCycle);
				}
				catch (Exception ex) {
					throw new OperationException(TextHelper.DescribeError(ex));
				}
			}
			finally {
				var sqlOk = cxnLifeCycle.Close();
				if (!sqlOk)	{
					cxnLifeCycle.Abort();
				}
			}
		}

		private void Search(ConnectionLifeCycle cxnLifeCycle) {
			// The mandatory check runs before authentication parameters are added or any other
			// input is read.
			checkMandatory("searchterms");
			
			addAuthParameters();
			
			// Each input is forwarded only when non-empty and passed as given, with no format
			// checks here, so the geocode triple or the until date reaches the API unchanged.
			var searchTerms = context.GetInput("searchterms");
			var includeEntities = context.GetInput("include_entities");
			var minID = context.GetInput("min_id");
			var maxID = context.GetInput("max_id");
			var until = context.GetInput("until");
			var geocode = context.GetInput("geocode");
			var showUser = context.GetInput("show_user");
			var resultType = context.GetInput("result_type");
			var locale = context.GetInput("locale");
			var lang = context.GetInput("lang");

			string url = @"https://api.twitter.com/1.1/search/tweets.json";

			ColumnAttributes args = new ColumnAttributes();
			
			// searchterms is sent as the API's q parameter.
			bool valueCheck = TextHelper.IsEmpty(searchTerms);
			if (!valueCheck)
				args.Add("q", searchTerms);
			
			// include_entities is forwarded for any non-empty value, unlike the timeline
			// operations, which only send "true".
			valueCheck = TextHelper.IsEmpty(includeEntities);
			if (!valueCheck)
				args.Add("include_entities", includeEntities);
			
			valueCheck = TextHelper.IsEmpty(minID);
			if (!valueCheck)
				args.Add("since_id", minID);

			// When a nextpagetoken is present it replaces the max_id input entirely; otherwise
			// max_id is sent if set.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("max_id", context.GetInput("nextpagetoken"));
			else {
				valueCheck = TextHelper.IsEmpty(maxID);
				if (!valueCheck)
					args.Add("max_id", maxID);
			}
			
			valueCheck = TextHelper.IsEmpty(until);
			if (!valueCheck)
				args.Add("until", until);
			
			valueCheck = TextHelper.IsEmpty(geocode);
			if (!valueCheck)
				args.Add("geocode", geocode);
			
			valueCheck = TextHelper.IsEmpty(showUser);
			if (!valueCheck)
				args.Add("show_user", showUser);
			
			valueCheck = TextHelper.IsEmpty(resultType);
			if (!valueCheck)
				args.Add("result_type", resultType);
			
			valueCheck = TextHelper.IsEmpty(locale);
			if (!valueCheck)
				args.Add("locale", locale);
				
			valueCheck = TextHelper.IsEmpty(lang);
			if (!valueCheck)
				args.Add("lang", lang);
			
			// Full tweet text and a page of 100 are requested on every call.
			args.Add("tweet_mode", "extended");
			args.Add("count", "100");
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			// Statuses sit under statuses inside the response object, so rows are built from
			// /json/statuses rather than the top level.
			buildOutput(cxnLifeCycle.GetResponse(), "/json/statuses", this);		
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;
	        
			sb.Append("<rsb:info desc='Searches for status messages.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='searchterms' desc='The query you need to search.' required='true' />");
			sb.Append("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			sb.Append("<input name='max_id' desc='Returns results with an ID less than (that is, older than) the specified ID.' />");
			sb.Append("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.Append("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
			sb.Append("<input name='geocode' desc='Returns tweets by users located within a given radius of the given latitude/longitude. The location is preferentially taking from the Geotagging API, but will fall back to their Twitter profile. The parameter value is specified by \"latitude,longitude,radius\", where radius units must be specified as either \"mi\" (miles) or \"km\" (kilometers). E.g. 37.781157,-122.398720,1mi' />");
			sb.Append("<input name='result_type' desc='Specifies what type of search results you would prefer to receive. The current default is \"mixed.\" Valid values include:    * mixed: Include both popular and real time results in the response.  *recent: return only the most recent results in the response  * popular: return only the most popular results in the response.' default='mixed' values='mixed,recent,popular' />");
			sb.Append("<input name='show_user' desc='When true, prepends : to the beginning of the tweet. This is useful for readers that do not display Atom's author field. The default is false.' default='false' values='true,false' />");
			sb.Append("<input name='until' desc='Returns tweets generated before the given date. Date should be formatted as YYYY-MM-DD.' />");
			sb.Append("<input name='locale' desc='Specify the language of the query you are sending (only ja is currently effective). This is intended for language-specific clients and the default should work in the majority of cases.' />");
			sb.Append("<input name='lang' desc='Specify the iso language code of the intended results. For example: en, fr, sp.' />");
			sb.Append(ApiOperation.CommonInputs);

			sb.Append(ApiOperation.StatusOutputs(""));
			sb.Append(ApiOperation.EntityOutputs(""));
			
			sb.Append(ApiOperation.UserOutputs("from_user_"));
			
			// Search metadata columns are described on top of the status, entity and from_user_
			// prefixed user columns.
			sb.Append(ApiOperation.SearchMetadataOutputs);
			
			sb.Append("</rsb:info>");

	        var description = sb.ToString();
	        
	        return description ;
		}
		
        public void SetNextPage(OperationContext operationContext) {
			// A row with id 12345 gets nextpage "12344"; the next request uses it as max_id, which
			// is inclusive, so that row is not returned again.
			operationContext.CurrentRow().Set("nextpage", (TextHelper.ToLong(operationContext.CurrentRow().Get("id"), 0L) - 1).ToString());
        	operationContext.PushRow();
        }

        /// <summary>
        /// Left empty; the items are not post-processed.
        /// </summary>
        public void HandleResponse(ItemCollector<CachedRow> items) {
        }
	}
}
