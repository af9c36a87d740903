/*
 * Returns the retweets of one tweet with a GET to statuses/retweets/{id}.json and emits rows from
 * the /json array, with user columns prefixed user_. Execute wraps failures in OperationException
 * and calls Close in finally, with Abort when Close returns false.
 */
using System;

namespace AssetPaths
{
	class Retweets : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					getRetweetsIDs(cxnLifeCycle);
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

		private void getRetweetsIDs(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();
			
			// id is required because it goes into the URL path rather than into an argument; this
			// code inserts it as given.
			checkMandatory("id");
			// required arguments
			string url = @"https://api.twitter.com/1.1/statuses/retweets/" + context.GetInput("id") + ".json";

			ColumnAttributes args = new ColumnAttributes();
			
			// count is passed through unchanged when non-empty, so any limit on its range is left
			// to the API.
			var valueCheck = TextHelper.IsEmpty(context.GetInput("count"));
			if (!valueCheck)
				args.Add("count", context.GetInput("count"));

			// trim_user is sent only for the exact value "true".
			valueCheck = !context.GetInput("trim_user").Equals("true");
			if (!valueCheck)
				args.Add("trim_user", context.GetInput("trim_user"));
			
			args.Add("tweet_mode", "extended");
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			// No pager is passed and the class is not an IPagedOperation, so rows carry no
			// nextpage token.
			buildOutput(cxnLifeCycle.GetResponse(), "/json");	
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;

			sb.Append("<rsb:info desc='Shows retweets of a given status update / tweet.'>");
			sb.Append(ApiOperation.AuthInputs);
			
			sb.Append("<input name='id' desc='Id of the tweet.' required='true' />");
	        sb.Append("<input name='count' desc='Specifies the number of records to retrieve. Must be less than or equal to 200.' />");
	        sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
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
