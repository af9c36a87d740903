/*
 * Deletes one tweet with a POST to statuses/destroy/{id}.json and emits the returned status from
 * /json as output. Execute wraps failures in OperationException and calls Close in finally, with
 * Abort when Close returns false.
 */
using System;

namespace AssetPaths
{
	class StatusDestroy : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					deleteTweet(cxnLifeCycle);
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

		private void deleteTweet(ConnectionLifeCycle cxnLifeCycle) {
			// id is required because it forms part of the URL; it is also sent again as an
			// argument below.
			checkMandatory("id") ;
			
			// required arguments
			string url = @"https://api.twitter.com/1.1/statuses/destroy/" + context.GetInput("id") + ".json";

			addAuthParameters();

			ColumnAttributes args = new ColumnAttributes();
			
			args.Add("id", context.GetInput("id"));
			
			// trim_user is added only when exactly "true"; no tweet_mode is requested here, unlike
			// the read operations.
			var temp = context.GetInput("trim_user");
			var valueCheck = !temp.Equals("true") ;
			if (!valueCheck)
				args.Add("trim_user", temp);
			
			// The deletion is sent as a POST carrying the arguments collected above.
			makeRequest(cxnLifeCycle, "POST", url, args);

			buildOutput(cxnLifeCycle.GetResponse(), "/json");
			
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;

			sb.Append("<rsb:info desc='Deletes a status/tweet.'>");
	        
			sb.Append(ApiOperation.AuthInputs);
			
	        sb.Append("<input name='id' desc='The numerical ID of the desired status to delete.' required='true'/>");
	        sb.Append("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
	        sb.Append(ApiOperation.CommonInputs);

	        sb.Append(ApiOperation.StatusOutputs(""));

	        sb.Append("</rsb:info>");

	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
