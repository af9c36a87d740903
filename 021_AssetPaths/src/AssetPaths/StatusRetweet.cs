/*
 * Retweets one tweet for the authenticated user with a POST to statuses/retweet/{id}.json and
 * emits the resulting status from /json as output. Execute wraps failures in OperationException
 * and calls Close in finally, with Abort when Close returns false.
 */
using System;

namespace AssetPaths
{
	class StatusRetweet : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					retweet(cxnLifeCycle);
				}
				catch (Exception ex) {
					throw new OperationException(TextHelper.DescribeError(ex));
				}
			}
			finally	{
				var sqlOk = cxnLifeCycle.Close();
				if (!sqlOk)	{
					cxnLifeCycle.Abort();
				}
			}
		}

		private void retweet(ConnectionLifeCycle cxnLifeCycle) {
			// The id is required because it is embedded in the URL path; unlike StatusDestroy, it
			// is not also sent as an argument.
			checkMandatory("id") ;
			
			// required arguments
			string url = @"https://api.twitter.com/1.1/statuses/retweet/" + context.GetInput("id") + ".json";

			addAuthParameters();

			ColumnAttributes args = new ColumnAttributes();

			// trim_user is added only for the exact value "true"; any other value omits it.
			var temp = context.GetInput("trim_user");
			var valueCheck = !temp.Equals("true") ;
			if (!valueCheck)
				args.Add("trim_user", temp);
			
			// Extended mode is requested so the returned status carries its full text.
			args.Add("tweet_mode", "extended");
			
			makeRequest(cxnLifeCycle, "POST", url, args);

			buildOutput(cxnLifeCycle.GetResponse(), "/json");
			
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;

			sb.Append("<rsb:info desc='Updates an authors status. Authentication required.'>");
	        
			sb.Append(ApiOperation.AuthInputs);
			
	        sb.Append("<input name='id' desc='The id of the status to retweet.' required='true'/>");
	        sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
	        sb.Append(ApiOperation.CommonInputs);

	        sb.Append(ApiOperation.StatusOutputs(""));

	        sb.Append("</rsb:info>");

	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
