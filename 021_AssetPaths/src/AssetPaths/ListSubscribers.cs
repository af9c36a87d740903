/*
 * Lists the users subscribed to a list with a GET to lists/subscribers and emits one row per user
 * from the /json/users array. Unlike the timeline operations it pages with the API's cursor
 * instead of max_id, and it is not an IPagedOperation, so this class sets no nextpage column.
 * Execute wraps any failure in OperationException and calls Close in finally, with Abort when
 * Close returns false.
 */
using System;

namespace AssetPaths
{
	class ListSubscribers : ApiOperation, IOperation
	{
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					getList(cxnLifeCycle);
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

		private void getList(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/lists/subscribers.json";

			// list_id is read once into a local; the other inputs are read again at each use.
			var list_id = context.GetInput("list_id");
			
			ColumnAttributes args = new ColumnAttributes();

			bool valueCheck = TextHelper.IsEmpty(list_id);
			if (!valueCheck)
				args.Add("list_id", list_id);
			
			// slug, owner_screen_name and owner_user_id (sent as owner_id) are each forwarded only
			// when non-empty.
			valueCheck = TextHelper.IsEmpty(context.GetInput("slug"));
			if (!valueCheck)
				args.Add("slug", context.GetInput("slug"));
			
			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_screen_name"));
			if (!valueCheck)
				args.Add("owner_screen_name", context.GetInput("owner_screen_name"));
			
			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_user_id"));
			if (!valueCheck)
				args.Add("owner_id", context.GetInput("owner_user_id"));

			// A supplied nextpagetoken becomes the cursor; otherwise "-1" is sent, the value the
			// input description gives for starting at the first page, so a cursor argument is
			// present on every request.
			valueCheck = TextHelper.IsEmpty(context.GetInput("nextpagetoken"));
			if (!valueCheck)
				args.Add("cursor", context.GetInput("nextpagetoken"));
			else
				args.Add("cursor", "-1");
			
			// include_entities and skip_status are forwarded verbatim when non-empty, so values
			// such as t or 1 reach the API unchanged, unlike the timelines, which only send
			// "true".
			valueCheck = TextHelper.IsEmpty(context.GetInput("include_entities"));
			if (!valueCheck)
				args.Add("include_entities", context.GetInput("include_entities"));
			
			valueCheck = TextHelper.IsEmpty(context.GetInput("skip_status"));
			if (!valueCheck)
				args.Add("skip_status", context.GetInput("skip_status"));
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			// Rows come from the users array inside the response object, not from the top-level
			// JSON.
			buildOutput(cxnLifeCycle.GetResponse(), "/json/users");		
		}
		
		public string GetDescription() {
			var sb = new SqlTextBuilder();

			sb.Append("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 records per page.'>");
			sb.Append(ApiOperation.AuthInputs);

			sb.Append("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
			sb.Append("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
			sb.Append("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
			sb.Append("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
			sb.Append("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body's next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			sb.Append("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
			sb.Append("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
			
	        sb.Append(ApiOperation.CommonInputs);
	        
	        sb.Append(ApiOperation.UserOutputs(""));
	        
	        sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
