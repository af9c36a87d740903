/*
 * Reports remaining request quota per API endpoint: it sends a GET to
 * application/rate_limit_status and walks the nested resources object with a JsonReader held in a
 * field. Each endpoint entry becomes one pushed row with its key in api_request plus its
 * remaining, reset and limit values. rateLimit, loadRateLimitSummaries and RecordRateLimit share
 * that reader, which must be loaded and positioned before the loops run; Execute disposes it in
 * finally.
 */
using System;

namespace AssetPaths
{
	class RateLimitStatus : ApiOperation, IOperation
	{
		JsonReader jsonReader = new JsonReader() ;
			
		public void Execute(OperationContext operationContext) {
			context = operationContext;
			var cxnLifeCycle = new ConnectionLifeCycle(context.GetConnectionSettings());
			try	{
				try	{
					rateLimit(cxnLifeCycle);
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
				jsonReader.Dispose();
			}
		}

		private void rateLimit(ConnectionLifeCycle cxnLifeCycle) {
			addAuthParameters();

			string url = @"https://api.twitter.com/1.1/application/rate_limit_status.json";

			ColumnAttributes args = new ColumnAttributes();
				
			bool valueCheck;
			valueCheck = TextHelper.IsEmpty(context.GetInput("resources"));
			if (!valueCheck)
				args.Add("resources", context.GetInput("resources"));

			// The request goes through transport.Send directly instead of makeRequest, and the
			// response is parsed here rather than by buildOutput.
			transport.Send(cxnLifeCycle, "GET", url, args, context);

			jsonReader.Configure("ReturnRawString=False");
			
			// sometimes the twitter api decides not to send information saying there is nothing left
			// so we need to check the limits only if there is actual info there.
			valueCheck = false;
			// Setting strict mode, loading and selecting /json/resources share one try; any
			// exception leaves valueCheck false, so the operation returns no rows instead of an
			// error.
			try {
				jsonReader.SetStrict(true);
				jsonReader.Load(cxnLifeCycle.GetResponse());
				jsonReader.SelectPath("/json/resources");				
				valueCheck = true;
			} catch (Exception) {
			}
			
			// we want to kick off the individual output for each
			valueCheck = !valueCheck;
			if (!valueCheck)
				loadRateLimitSummaries();
		}

		private void loadRateLimitSummaries() {
			// The count is taken while /json/resources is selected, giving the number of resource
			// groups; paths use 1-based indexes, so the loop runs from 1 up to the count
			// inclusive.
			var temp = jsonReader.ChildCount();
			var index = 1;
			while (index <= temp) {
				jsonReader.SelectPath("/json/resources/[" + index + "]");

				// This count relies on the group selected just above; for two groups with 3 and 4
				// entries, 7 rows are pushed.
				var tempInside = jsonReader.ChildCount();
				var indexInside = 1;
				while (indexInside <= tempInside) {
					RecordRateLimit("/json/resources/[" + index + "]/[" + indexInside + "]");

					// The entry is selected so that ElementName reports its key as the api_request
					// value.
					jsonReader.SelectPath("/json/resources/[" + index + "]/[" + indexInside + "]");
					
					context.SetOutput("api_request", jsonReader.ElementName());
					
					// send output
					context.PushRow() ;
					indexInside++;
				}
				index++;
			}
		}

		/// <summary>
		/// Reads remaining, reset and limit under the given path and sets each as an output; a
		/// field whose text is "null" is skipped.
		/// </summary>
		protected internal void RecordRateLimit(string prefix) {
			// build the rate_limit_details
			var temp = readJsonValue(prefix + "/remaining", jsonReader);
			long temp2;
			DateTime temp3;
			
			var valueCheck = temp.Equals("null");
			if (!valueCheck)
			{
				context.SetOutput("remaining_requests", temp);
			}

			temp = readJsonValue(prefix + "/reset", jsonReader);
			valueCheck = temp.Equals("null");
			if (!valueCheck)
			{
				// reset counts seconds from 1970-01-01; the DateTime has unspecified kind, so
				// ToLocalTime treats it as UTC: 3600 gives 01:00 UTC in local time. A non-numeric
				// value makes long.Parse throw.
				temp2 = long.Parse(temp);
				temp3 = new DateTime(1970,1,1,0,0,0,0);
				temp3 = temp3.AddSeconds(temp2);
			
				context.SetOutput("reset_time_seconds", temp);
				context.SetOutput("reset_time", temp3.ToLocalTime().ToString());
			}
			
			temp = readJsonValue(prefix + "/limit", jsonReader);
			valueCheck = temp.Equals("null");
			if (!valueCheck)
			{
				context.SetOutput("limit", temp);
			}
		}

		public string GetDescription() {
			var sb = new SqlTextBuilder();
			
			sb.Append("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
			sb.Append(ApiOperation.AuthInputs);
			sb.Append("<input name='resources' desc='The resources you want to get the remaining rate limits for.' />");
	        sb.Append(ApiOperation.CommonInputs);
	        
			sb.Append("<output name='api_request' desc='The api request the rate limit information returned goes with.'/>"); 
	        sb.Append("<output name='remaining_requests' desc='The number of remaining available api requests.'/>");
	        sb.Append("<output name='reset_time' desc='When your available api requests will reset.'/>");
	        sb.Append("<output name='reset_time_seconds' desc='The time in seconds since 1/1/1970 when your remaining api requests will be reset.'/>");
	        sb.Append("<output name='limit' desc='Your limit of total api requests per rate limit window.'/>");
	        	
	        sb.Append("</rsb:info>");
	        
	        var description = sb.ToString();
	        
	        return description ;
		}
	}
}
