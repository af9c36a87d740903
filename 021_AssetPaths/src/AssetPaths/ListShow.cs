/*
 * Fetches one list's details with a GET to lists/show and emits the parsed /json object as output,
 * with owner columns prefixed owner_. The list can be named by id or by slug plus owner; each
 * identifier is forwarded only when non-empty, and this code enforces no combination of them.
 * Execute wraps any failure in OperationException and calls Close in finally, falling back to
 * Abort when Close returns false.
 */
using System;

namespace AssetPaths
{
	class ListShow : ApiOperation, IOperation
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

			string url = @"https://api.twitter.com/1.1/lists/show.json";

			ColumnAttributes args = new ColumnAttributes();
				
			// The input id is sent under the API name list_id, and owner_user_id below becomes
			// owner_id.
			bool valueCheck = TextHelper.IsEmpty(context.GetInput("id"));
			if (!valueCheck)
				args.Add("list_id", context.GetInput("id"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("slug"));
			if (!valueCheck)
				args.Add("slug", context.GetInput("slug"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_user_id"));
			if (!valueCheck)
				args.Add("owner_id", context.GetInput("owner_user_id"));

			valueCheck = TextHelper.IsEmpty(context.GetInput("owner_screen_name"));
			if (!valueCheck)
				args.Add("owner_screen_name", context.GetInput("owner_screen_name"));
			
			makeRequest(cxnLifeCycle, "GET", url, args); // get request

			// No pager is passed and the class is not an IPagedOperation, so rows carry no
			// nextpage token.
			buildOutput(cxnLifeCycle.GetResponse(), "/json");		
		}

		public string GetDescription() {
			SqlTextBuilder sb = new SqlTextBuilder() ;
			
			sb.Append("<rsb:info desc='Retrieves a list specified by the list id or slug/full_name.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='id' desc='The ID of the list.' />");
	        sb.Append("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");			
	        sb.Append("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
	        sb.Append("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
	        sb.Append(ApiOperation.CommonInputs);

	        sb.Append(ApiOperation.ListOutputs(""));
	        
	        sb.Append(ApiOperation.UserOutputs("owner_"));
	        
	        sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
