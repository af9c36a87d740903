/*
 * Fetches the authenticating user's tweets that others have retweeted, with a GET to
 * statuses/retweets_of_me, and emits rows from the /json array. Paging works by max_id:
 * SetNextPage writes each row's id minus one as nextpage, and a later call passes it back as
 * nextpagetoken, which overrides any max_id input. Optional filters are forwarded only when set;
 * the page size and extended text are fixed.
 */
using System;

namespace AssetPaths
{
	class RetweetsOfMe : ApiOperation, IOperation, IPagedOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			// Close is attempted in finally; Abort follows only when Close returns false.
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					getRetweetsOfMe(cxnLifeCycle);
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

		private void getRetweetsOfMe(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/statuses/retweets_of_me.json";

			ColumnAttributes args = new ColumnAttributes();
			
			// min_id becomes since_id, the lower bound of the window.
			bool valueCheck = TextHelper.IsEmpty(context.GetInput("min_id"));
			if (!valueCheck)
				args.Add("since_id", context.GetInput("min_id"));

			// The token is checked first; the max_id input is read only when no token is present.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("max_id", context.GetInput("nextpagetoken"));
			else {
				valueCheck = TextHelper.IsEmpty(context.GetInput("max_id"));
				if (!valueCheck)
					args.Add("max_id", context.GetInput("max_id"));
			}
			
			// trim_user and include_entities go out only for the exact string "true".
			valueCheck = !context.GetInput("trim_user").Equals("true");
			if (!valueCheck)
				args.Add("trim_user", context.GetInput("trim_user"));
			
			var temp = context.GetInput("include_entities");
			valueCheck = !temp.Equals("true");
			if (!valueCheck)
				args.Add("include_entities", temp);
			
			args.Add("tweet_mode", "extended");
			// Page size is fixed at 100; no count input is read.
			args.Add("count", "100");
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			// Passing this lets SetNextPage set nextpage on each row.
			buildOutput(cxnLifeCycle.GetResponse(), "/json", this);		
		}
		
		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;

			sb.Append("<rsb:info desc='Shows retweets of the users status updates.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.Append("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.Append("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.Append("<input name='page' desc='Specifies the page of results to retrieve.' />");
	        sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
	        sb.Append("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
	        
	        sb.Append(ApiOperation.CommonInputs);

	        sb.Append(ApiOperation.StatusOutputs(""));
	        
	        sb.Append(ApiOperation.EntityOutputs(""));
	        
	        sb.Append(ApiOperation.UserOutputs("user_"));
	        
	        sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();
	        
	        return description ;
		}

        public void SetNextPage(OperationContext operationContext) {
			// For a last row with id 900 the token is "899"; since max_id includes its own value,
			// stepping down one keeps that row off the next page.
			operationContext.CurrentRow().Set("nextpage", (TextHelper.ToLong(operationContext.CurrentRow().Get("id"), 0L) - 1).ToString());
        	// PushRow emits the row only after nextpage has been set.
        	operationContext.PushRow();
        }
        
        /// <summary>
        /// No processing of the collected items happens here.
        /// </summary>
        public void HandleResponse(ItemCollector<CachedRow> items) {
        }
	}
}
