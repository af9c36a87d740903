/*
 * Fetches tweets that mention the authenticating user with a GET to statuses/mentions_timeline and
 * emits rows from the /json array, with user columns prefixed user_. Inputs map onto since_id,
 * max_id, trim_user and include_entities, and the page size is fixed at 200 with extended tweet
 * text. The class is not an IPagedOperation and passes no pager to buildOutput, so although
 * nextpagetoken is read as max_id, this class gives rows no nextpage value.
 */
using System;

namespace AssetPaths
{
	class MentionsTimeline : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					showMentionsTimeline(cxnLifeCycle);
				}
				catch(Exception ex) {
					// Errors surface only as OperationException, carrying
					// TextHelper.DescribeError's text for the original exception.
					throw new OperationException(TextHelper.DescribeError(ex));
				}
			}
			finally	{
				// Close is attempted in every case; a false result triggers Abort.
				var sqlOk = cxnLifeCycle.Close();
				if (!sqlOk)	{
					cxnLifeCycle.Abort();
				}
			}
		}

		private void showMentionsTimeline(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/statuses/mentions_timeline.json";

			ColumnAttributes args = new ColumnAttributes();
			
			// min_id is sent as since_id only when non-empty.
			bool valueCheck = TextHelper.IsEmpty(context.GetInput("min_id"));
			if (!valueCheck)
				args.Add("since_id", context.GetInput("min_id"));
			
			// A nextpagetoken wins over max_id; either one lands in the API's max_id argument.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("max_id", context.GetInput("nextpagetoken"));
			else {
				valueCheck = TextHelper.IsEmpty(context.GetInput("max_id"));
				if (!valueCheck)
					args.Add("max_id", context.GetInput("max_id"));
			}
			
			// trim_user and include_entities are sent only for the exact string "true"; anything
			// else omits them.
			valueCheck = !context.GetInput("trim_user").Equals("true");
			if (!valueCheck)
				args.Add("trim_user", context.GetInput("trim_user"));
			
			var temp = context.GetInput("include_entities");
			valueCheck = !temp.Equals("true");
			if (!valueCheck)
				args.Add("include_entities", temp);
			
			// count 200 cannot be changed by the caller.
			args.Add("tweet_mode", "extended");
			args.Add("count", "200");
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			buildOutput(cxnLifeCycle.GetResponse(), "/json");		
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;
			
			sb.Append("<rsb:info desc='Shows recent mentions of a user in status updates / tweets. Can be used to return 800 results at a maximum.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.Append("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.Append("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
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
	}
}
