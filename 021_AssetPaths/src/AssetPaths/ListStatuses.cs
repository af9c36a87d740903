/*
 * Retrieves the tweets of one list with a GET to lists/statuses and emits one row per status from
 * the /json array, paging backwards by id like the other timeline operations. The list is chosen
 * by list_id or by slug with an owner, while since_id and max_id bound the window. Execute wraps
 * any failure in OperationException and calls Close in finally; SetNextPage gives each row the
 * token for the next older page.
 */
using System;

namespace AssetPaths
{
	class ListStatuses : ApiOperation, IOperation, IPagedOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try {
				try {
					getListTimeline(cxnLifeCycle);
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

		private void getListTimeline(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/lists/statuses.json";

			ColumnAttributes args = new ColumnAttributes();
			
			// Each list identifier is sent only when non-empty; owner_user_id maps to the API's
			// owner_id.
			bool valueCheck = TextHelper.IsEmpty(context.GetInput("list_id"));
			if (!valueCheck)
				args.Add("list_id", context.GetInput("list_id"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("slug"));
			if (!valueCheck)
				args.Add("slug", context.GetInput("slug"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_user_id"));
			if (!valueCheck)
				args.Add("owner_id", context.GetInput("owner_user_id"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_screen_name"));
			if (!valueCheck)
				args.Add("owner_screen_name", context.GetInput("owner_screen_name"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("min_id"));
			if (!valueCheck)
				args.Add("since_id", context.GetInput("min_id"));

			// nextpagetoken, produced by SetNextPage on an earlier run, overrides the max_id input
			// so later pages continue below the last row returned.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("max_id", context.GetInput("nextpagetoken"));
			else {
				valueCheck = TextHelper.IsEmpty(context.GetInput("max_id"));
				if (!valueCheck)
					args.Add("max_id", context.GetInput("max_id"));
			}
			
			// trim_user and include_retweets are forwarded only when exactly "true";
			// include_retweets goes out under the API name include_rts.
			valueCheck = context.GetInput("trim_user").Equals("true");
			if (valueCheck)
				args.Add("trim_user", context.GetInput("trim_user"));
			
			valueCheck =  context.GetInput("include_retweets").Equals("true");
			if (valueCheck)
				args.Add("include_rts", context.GetInput("include_retweets"));
			
			// include_entities follows the same rule, written with an inverted check that gives
			// the same result.
			var includeEntities = context.GetInput("include_entities");
			valueCheck =  !includeEntities.Equals("true");
			if (!valueCheck)
				args.Add("include_entities", includeEntities);
			
			args.Add("tweet_mode", "extended");
			// count is fixed at 400 here, with extended text, and no input changes it.
			args.Add("count", "400");

			makeRequest(cxnLifeCycle, "GET", url, args); // get request
			
			buildOutput(cxnLifeCycle.GetResponse(), "/json", this);	
		}

		public string GetDescription() {
			var sb = new SqlTextBuilder();

			// Describes the list identifiers and filters as inputs and only the status columns as
			// outputs; no user or entity output groups are added.
			sb.Append("<rsb:info desc='Shows mentions of a user in status updates / tweets.'>");
			sb.Append(ApiOperation.AuthInputs);
			
			sb.Append("<input name='list_id' desc='The numerical id of the list.'/>");
			sb.Append("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
			sb.Append("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			sb.Append("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			sb.Append("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.Append("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			sb.Append("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default false.' values='true,false' default='false' />");
			sb.Append("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			sb.Append(ApiOperation.CommonInputs);

			sb.Append(ApiOperation.StatusOutputs(""));

			sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();

	        return description;
		}

        public void SetNextPage(OperationContext operationContext) {
			// max_id is inclusive, so the token is the row id minus one: a row with id 5000 yields
			// "4999" and the next page does not repeat it.
			operationContext.CurrentRow().Set("nextpage", (TextHelper.ToLong(operationContext.CurrentRow().Get("id"), 0L) - 1).ToString());
        	operationContext.PushRow();
        }

        /// <summary>
        /// Nothing is done with the collected items.
        /// </summary>
        public void HandleResponse(ItemCollector<CachedRow> items) {
        }
	}
}
