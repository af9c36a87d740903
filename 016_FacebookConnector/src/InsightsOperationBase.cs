/*
 * Sends a Graph API request and passes the response text to a JsonResultProcessor, which gets this
 * object as its handler. The setters load the aggregate path, group-by list and aggregate fields,
 * and ExecuteInsightsRequest reads them, so they must be called first. That method also keeps the
 * higher of the app and account usage percentages from the x-fb-ads-insights-throttle header.
 * AddResult passes that value on under the name throttlepercent.
 */
using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// method to send GET requests
internal abstract class InsightsOperationBase : FacebookOperationBase, IOperationHandler
{
	private string XPath = "/json/data";

	private ValueList<string> GroupByPaths = new ValueList<string>();
	private ValueList<string> AggregateFields = new ValueList<string>();

	/// <summary>
	/// BuildGetUrl in GraphQueryOperationBase sets this to /json for comma-separated IDs. The call
	/// must come before ExecuteInsightsRequest, which reads XPath.
	/// </summary>
	public void SetAggregatePath(string path)
	{
	   XPath = path;
	}

	public void AddGroupBy(string path)
	{
		GroupByPaths.Add(path);
	}

	public void AddAggregateField(string field)
	{
		AggregateFields.Add(field);
	}

	public void AddFieldMapping(string path, string name)
	{
		 FieldMappings.s(path, name);
	}

	public void ExecuteInsightsRequest(ParamSource input, string url)
	{
	    Request = input;

	    // create the http objejct
	    UploadRequest http = new UploadRequest(Request.ec());
	    http.C(true);

	    try
	    {
		    // perform the request
		    string response = http.L(url);

			// read the insights throttle header if present
			if(http.s().Contains("x-fb-ads-insights-throttle"))
			{
				string throttle = (string)http.s().F("x-fb-ads-insights-throttle");

				// Each key, with its quote marks, colon and trailing space, is 19 characters long.
				// So appIndex+19 and accountIndex+19 point just past the key, and the slice
				// reaching 4 characters further covers the number. A key that is missing leaves
				// its percentage at 0.
				int appIndex = throttle.IndexOf("\"app_id_util_pct\": ");
				int accountIndex = throttle.IndexOf("\"acc_id_util_pct\": ");

				double appPercent = 0;
				double accountPercent = 0;

				if(appIndex>-1)
					appPercent = StringUtil.H(StringSlicer.t(throttle, appIndex+19, appIndex+19 + 4), 0);

				if(accountIndex>-1)
					accountPercent = StringUtil.H(StringSlicer.t(throttle, accountIndex+19, accountIndex+19 + 4), 0);

				// The larger percentage wins: app 12.5 and account 40 give "40". On a tie the
				// account value is used, which is the same number.
				ThrottlePercent = appPercent > accountPercent ? appPercent + "" : accountPercent + "";
			}


    		// create parser instance
    		JsonResultProcessor parser = new JsonResultProcessor(input);
    		parser.K((IOperationHandler)this);

   	     // error messages are in the "error/message" node of the JSON response
   	     // nextpage in found in "paging/next" or "data/paging/next"
	     FieldMappings.s("/json/error/message", "errormessage");
	     FieldMappings.s("/json/data/paging/next", "Nextpage");
	     FieldMappings.s("/json/paging/next", "Nextpage");
	     parser.n(JsonResultProcessor.acv);


	    if (!(StringUtil.wb(input.eo("AggregateFormat"))))
		parser.O(input.eo("AggregateFormat"));


	    ParameterBag relativePaths = new ParameterBag();

	    // add all relative paths
	    for(int index = 0; index < input.eu("RelativeAggregateXPaths"); index++)
			 relativePaths.s(XPath + "/" + input.Ti("RelativeAggregateXPaths", index),
						input.Ti("RelativeAggregateXPathName", index));


	    parser.s(relativePaths);

	    // pass the abstract output path mappings
	    parser.b(OutputMappings);

		    if(AggregateFields.E() > 0)
		    {
                        for(int index = 0; index < AggregateFields.E(); index++)
                        	AggregateFields.I(index, XPath + AggregateFields.rm(index));

                        parser.H(AggregateFields);
                    }

	    // add to the xpaths
	    if(!(GroupByPaths.Contains(XPath)))
   			GroupByPaths.Insert(0, XPath);

	     // XPath now heads GroupByPaths unless the list already held it, in which case it keeps
	     // its place. The Contains check stops repeated calls from adding it twice.
	     parser.c(response, FieldMappings, GroupByPaths, true);
	    }
	    finally
	    {
		    if(!http.I())
			http.O();
	    }
    	}

	// this method sends the throttle percentage if available
	public new void AddResult(ParamSource input)
	{
	   input.TS("throttlepercent", ThrottlePercent);
	   input.ea();
	}

	private string ThrottlePercent = "";

	private ParameterBag FieldMappings = new ParameterBag();
	private ParameterBag OutputMappings = new ParameterBag();
}
}
