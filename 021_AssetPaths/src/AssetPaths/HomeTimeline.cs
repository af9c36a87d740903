/*
 * Fetches the authenticating user's home timeline with a GET to statuses/home_timeline and turns
 * the JSON array at /json into output rows. Execute stores the context, opens a
 * ConnectionLifeCycle and runs showHomeTimeline, which maps inputs onto API query arguments; Close
 * is called in finally. Because the class is an IPagedOperation and passes itself to buildOutput,
 * SetNextPage stamps each row with a nextpage token, which a later call sends back as
 * nextpagetoken. GetDescription publishes the accepted inputs and produced columns as an rsb:info
 * block.
 */
using System;

namespace AssetPaths
{
	class HomeTimeline : ApiOperation, IOperation, IPagedOperation
	{
		public void Execute(OperationContext operationContext) {
			// The context is stored first because the worker reads every input through this
			// inherited field.
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					showHomeTimeline(cxnLifeCycle);
				}
				catch (Exception ex) {
					// Any failure in building, sending or parsing is rethrown as an
					// OperationException carrying TextHelper.DescribeError's text.
					throw new OperationException(TextHelper.DescribeError(ex));
				}
			}
			finally	{
				// Close runs whether or not the request succeeded; Abort follows only when Close
				// reports false.
				var sqlOk = cxnLifeCycle.Close();
				if (!sqlOk)	{
					cxnLifeCycle.Abort();
				}
			}
		}

		private void showHomeTimeline(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/statuses/home_timeline.json";

			ColumnAttributes args = new ColumnAttributes();
			bool	valueCheck;
			string	temp;
			
			valueCheck = TextHelper.IsEmpty(context.GetInput("min_id"));
			if (!valueCheck)
				args.Add("since_id", context.GetInput("min_id"));
			
			// A nextpagetoken takes precedence: when both it and max_id are set, only the token is
			// sent as max_id, so paging continues below the last row.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("max_id", context.GetInput("nextpagetoken"));
			else {
				valueCheck = TextHelper.IsEmpty(context.GetInput("max_id"));
				if (!valueCheck)
					args.Add("max_id", context.GetInput("max_id"));
			}
			
			// These four flags are forwarded only when the input is exactly "true"
			// (case-sensitive); "false" or any other value leaves the argument out.
			valueCheck = !context.GetInput("trim_user").Equals("true");
			if (!valueCheck)
				args.Add("trim_user", context.GetInput("trim_user"));
			
			temp = context.GetInput("include_entities");
			valueCheck = !temp.Equals("true") ;
			if (!valueCheck)
				args.Add("include_entities", temp);
			
			temp = context.GetInput("contributor_details");
			valueCheck = !temp.Equals("true");
			if (!valueCheck)
				args.Add("contributor_details", temp);
			
			temp = context.GetInput("exclude_replies");
			valueCheck = !temp.Equals("true");
			if (!valueCheck)
				args.Add("exclude_replies", temp);
			
			
			// Full tweet text is requested and the page size is fixed at 200; no input changes
			// count.
			args.Add("tweet_mode", "extended");
			args.Add("count", "200");
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request
			
			buildOutput(cxnLifeCycle.GetResponse(), "/json", this);		
		}
		
		
		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;
	        
			sb.Append("<rsb:info desc='Retrieves a timeline of status updates for the authenticating user and that users friends. Returns up to 800 results at a maximum.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.Append("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.Append("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			sb.Append("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			sb.Append("<input name='contributor_details' desc='The parameter enhances the contributors element of the status response.' values='true,false' default='false' />");
			sb.Append("<input name='exclude_replies' desc='This parameter will prevent replies from appearing in the returned timeline.' values='true,false' default='true' />");
			
			sb.Append(ApiOperation.CommonInputs);

			sb.Append(ApiOperation.StatusOutputs(""));
			
			sb.Append(ApiOperation.EntityOutputs(""));
			
			sb.Append(ApiOperation.UserOutputs("from_user_"));
	        
	        sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();
	        
	        return description ;
		}

        public void SetNextPage(OperationContext operationContext) {
			// max_id is inclusive, so the token is the row id minus one: for id 1050 it is "1049".
			// ToLong is given 0 as its fallback, which gives "-1".
			operationContext.CurrentRow().Set("nextpage", (TextHelper.ToLong(operationContext.CurrentRow().Get("id"), 0L) - 1).ToString());
        	operationContext.PushRow();
        }

        /// <summary>
        /// Empty body: the collected items are not inspected.
        /// </summary>
        public void HandleResponse(ItemCollector<CachedRow> items) {
        }
	}
}
