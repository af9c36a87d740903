using System;

namespace AssetPaths
{
	/// <summary>
	/// Posts a new tweet with the given text and returns the new status as a row.
	/// </summary>
	class StatusUpdate : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			// Any failure is rethrown as OperationException carrying only the error's message.
			try	{
				try	{
					update(cxnLifeCycle);
				}
				catch (Exception ex) {
					throw new OperationException(TextHelper.DescribeError(ex));
				}
			}
			finally	{
				// The lifecycle is always closed, and it is aborted as well when Close reports
				// failure.
				var sqlOk = cxnLifeCycle.Close();
				if (!sqlOk)	{
					cxnLifeCycle.Abort();
				}
			}
		}

		private void update(ConnectionLifeCycle cxnLifeCycle) {
			checkMandatory("text") ;
			
			// required arguments
			string url = @"https://api.twitter.com/1.1/statuses/update.json";

			addAuthParameters();

			ColumnAttributes args = new ColumnAttributes();
			
			args.Add("status", context.GetInput("text"));
			// Asks the API for the untruncated text of the new status in the response.
			args.Add("tweet_mode", "extended");
			
			makeRequest(cxnLifeCycle, "POST", url, args);

			buildOutput(cxnLifeCycle.GetResponse(), "/json");
			
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;

			sb.Append("<rsb:info desc='Updates an authors status. Authentication required.'>");
	        
			sb.Append(ApiOperation.AuthInputs);
			
	        sb.Append("<input name='text' desc='The text of the status update.' required='true'/>");
	        sb.Append(ApiOperation.CommonInputs);

	        sb.Append(ApiOperation.StatusOutputs(""));

	        sb.Append("</rsb:info>");

	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
