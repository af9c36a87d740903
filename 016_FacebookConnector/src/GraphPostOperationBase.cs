using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// method to send write capable HTTP Post requests
internal abstract class GraphPostOperationBase : FacebookOperationBase
{
	private string BasePath = "/json";
	private string PostBody = "";

	protected internal byte[] FileContent = null;
	protected internal readonly string Boundary = "----WebKitFormBoundary7MA4YWxkTrZu0gW";

	protected internal bool AggregateEnabled = true;

	public abstract string GetDescription();

	public void SetBasePath(string path) { BasePath = path;}
	public void SetEndpoint(string body) {PostBody = body;}

	public void SendRequest(ParamSource input, string url)
	{
	   Request = input;

	   // get the variables from the resultset
	   string accessToken = input.eo("AccessToken");
	   string clientSecret = input.eo("client_secret");

   	  // see if there are any input params in the URL
   	  if(!(url.IndexOf("access_token=") >= 0) && !(StringUtil.wb(accessToken)))
	  	url = url + "&access_token=" + StringUtil.wc(accessToken);

	  // generate the appsecret_proof parameter if the token and client_secret are available
	  if(!(StringUtil.wb(accessToken) || StringUtil.wb(clientSecret)))
	    {
		try
		{
			string proof = StringUtil.FP(HashEncoder.L(CryptoHelper.ComputeHmacSha256(StringUtil.FU(accessToken), StringUtil.FU(clientSecret)), 8));
			url = url + "&appsecret_proof=" + StringUtil.wc(proof);
		} catch(System.Exception ex) {
		    throw (new WrappedException(ex));
		}
	    }

	   // get a handle to the HTTP utility object
	   UploadRequest http = new UploadRequest(input.ec());
	   http.C(true);

	   if (FileContent != null)
	   {
		http.q(FileContent);
		http.t("multipart/form-data ; boundary=" + Boundary);
	   }
	   else
	   {
		http.n(PostBody.Replace("objectid", "object_id"));
		http.t("application/json");
	   }


	   // write POST parameters and return a strign with the repsonse
	   string response = "";
	   try
	   {
		response = http.E(url);
	   }
	   catch(System.Exception ex)
	       {throw (new WrappedException(ex));}
	   finally
	   {
	       if(!http.I())
		  http.O();
	   }


	    // parse the JSON response and push onto resultset

	    if(AggregateEnabled)
	    {
		    // create parser instance
		    JsonResultProcessor parser = new JsonResultProcessor(input);

		    // error messages are in the "error/message" node of the JSON response
		    ParameterBag errorPaths = new ParameterBag();
		    errorPaths.s("/json/error/message", "errormessage");
		    parser.n(JsonResultProcessor.acv);

		    if (!(StringUtil.wb(input.eo("AggregateFormat"))))
			parser.O(input.eo("AggregateFormat"));

		    ParameterBag relativePaths = new ParameterBag();

		    // add all relative paths
		    for(int index = 0; index < input.eu("RelativeAggregateXPaths"); index++)
			 relativePaths.s(BasePath + "/" + input.Ti("RelativeAggregateXPaths", index),
							input.Ti("RelativeAggregateXPathName", index));

		    parser.s(relativePaths);
		    parser.R(response, errorPaths, BasePath, true);
		}
    }

}
}
