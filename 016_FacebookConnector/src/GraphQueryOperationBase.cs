using System;


namespace FacebookConnector {
using EvdeFen.Sql;

internal abstract class GraphQueryOperationBase : InsightsOperationBase
{
	private string ObjectType = "";

	public abstract string GetDescription();

	// Returns the Object Type property
	public string GetObjectType() {return ObjectType;} 

	// Sets the Object Type property
	public void SetObjectType(string objectType) {
			ObjectType = objectType;
	}

	/////////////////////////////////////////////////////
	// This method builds the Facebook request URL for Facebook Graph API "get by ID" requests
	//
	public string BuildGetUrl(ParamSource input)
	{
		string ids = this.GetRequiredInput("ID", input);

		string url = string.Format("https://graph.facebook.com/v{0}/", (object) input.eo("Version"));

		// if more than one ID has been input, form the URL accordingly

		if (ids.IndexOf(",") == -1)
		{
			url = url + ids + "/?";
		}
		else
			{
			url = url + "/?ids=" + StringUtil.wc(ids) + "&";

			// -- override the JSON node path, as it is different in this JSON response
			SetAggregatePath("/json");
		}


		// Get the fields to return in the output
		string fields = GetFields(input);
		if(!(StringUtil.wb(fields)))
			url = url + "fields=" + fields;

		string result = url;

		return result;
	}


	/////////////////////////////////////////////////////
	// This method builds the Facebook request URL for Facebook Graph API "User Name" requests
	//
	public string BuildUserUrl(ParamSource input)
	{
		string userName = this.GetRequiredInput("UserName", input);

		string url = string.Format("https://graph.facebook.com/v{0}/", (object) input.eo("Version")) + userName + "/?";

		// Get the fields to return in the output
		string fields = GetFields(input);
		if(!(StringUtil.wb(fields)))
			url = url + "fields=" + fields;

		string result = url;

		return result;
	}


	/////////////////////////////////////////////////////
	// This method builds the Facebook request URL for Facebook Graph API "Search" requests
	//
	public string BuildSearchUrl(ParamSource input)
	{
		// fill the variables
		ParameterBag parameters = new ParameterBag();
		AddSearchParameters(input, parameters);

		string query = BuildQueryString(parameters);

		string url = string.Format("https://graph.facebook.com/v{0}/search", (object)input.eo("Version")) + "?" + query;

		return url;
	}

	/////////////////////////////////////////////////////
	// This method builds the Facebook request URL for Facebook Graph API "Me Profile" requests
	//
	public string BuildMeUrl(ParamSource input)
	{
		string url = string.Format("https://graph.facebook.com/v{0}/me/?", (object)input.eo("Version"));

		return url;
	}


	/////////////////////////////////////////////////////
	// This method makes the HTTP request and parses the JSON response
	//
	public void ExecuteRequest(ParamSource input, string requestType)
	{
		string url = input.eo("URL");

		// if no URL, generate one
		if(StringUtil.wb(url))
		{
			if(requestType.Equals("SEARCH"))
				url = this.BuildSearchUrl(input);
			else
			if(requestType.Equals("GET"))
				url = this.BuildGetUrl(input);
			else
			if(requestType.Equals("GETUSER"))
				url = this.BuildUserUrl(input);
			else
				url = this.BuildMeUrl(input);
		}

	  // - check if there are any existing access_token params on the URL
	  // - check for empty token
	  // - add additional access token if required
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

	   this.ExecuteInsightsRequest(input, url);

	}

		// additional code for query URLs
		private void AddSearchParameters(ParamSource input, ParameterBag parameters)
		{
			//add "q"
			string searchTerms = this.GetRequiredInput("searchterms", input);
			parameters.s("q", StringUtil.wc(searchTerms));

			string objectType = GetObjectType().ToLower();

			// add the "type" switch from the object name
			if(objectType.Equals("events")
						|| 	objectType.Equals("groups")
						||	objectType.Equals("pages")
						||	objectType.Equals("places")
						||	objectType.Equals("users"))
			{
				parameters.s("type", StringSlicer.t(objectType, 0, objectType.Length - 1));
			}

			// add any geodata to the type query for places
			if(objectType.Equals("places"))
			{
				if (!(StringUtil.wb(input.eo("LocationLatitude")))  &&  !(StringUtil.wb(input.eo("LocationLongitude"))))
				{
					parameters.s("center", input.eo("LocationLatitude") + "," + input.eo("LocationLongitude"));
					if(!(StringUtil.wb(input.eo("Distance"))))
						parameters.s("distance", input.eo("Distance"));
				}
			}

			// -- Get any fields to use in the search
			string fields = GetFields(input);
			if(!(StringUtil.wb(fields)))
				parameters.s("fields", fields);

			// -- if there is a "business" input, generate an extra parameter for it
			if(!(StringUtil.wb(input.eo("business"))))
				parameters.s("business", this.ToUnixTimestamp(input.eo("business")));


			//add any date query
			if(!(StringUtil.wb(input.eo("Fromdatetime"))))
				parameters.s("since", this.ToUnixTimestamp(input.eo("Fromdatetime")));

			if(!(StringUtil.wb(input.eo("ToDateTime"))))
				parameters.s("until", this.ToUnixTimestamp(input.eo("ToDateTime")));


			if(!(StringUtil.wb(input.eo("Offset"))))
				parameters.s("offset", this.ToUnixTimestamp(input.eo("Offset")));

		    //if any limit is set add it
		    int limit = 100;
			if(!(StringUtil.wb(input.eo("Limit"))))
				try {limit = Int32.Parse(input.eo("Limit"));}catch(System.Exception) {}

			 if (limit < 100)
				parameters.s("limit", limit + "");
			 else
				parameters.s("limit", "100");


		}

		private string GetFields(ParamSource input)
		{
			string fields = "";
			if(!(StringUtil.wb(input.eo("Fields"))))
				fields = StringUtil.wc(input.eo("Fields"));

			string result = fields;

			return result;
		}

		// additional code for query URLs
		private string BuildQueryString(ParameterBag parameters)
		{
			string query = this.JoinParameters("", parameters);
			return query;
		}

		private string JoinParameters(string existing, ParameterBag parameters)
		{
	           DescriptionBuilder builder = new DescriptionBuilder();

	           KeyEnumerator keys = parameters.O();
	           while (keys.DD())
	           {
	               string key = (string)keys.De();


	               // avoid cases where a key has been added already
	               if(!existing.Contains(key + "="))
	               {
		               builder.DQ(key);
		               builder.DQ("=");
		               builder.DQ(parameters.F(key));
		               builder.DQ("&");
	               }

	           }

			// trim the last character from the string builder
			string result = "";
			if(builder.Y() > 0)
				result = builder.ToString().Substring(0, builder.Y()-1);
			return result;

		}
}
}
