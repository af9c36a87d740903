using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// Uploads a video to Facebook.
internal class UploadVideoOperation : PagedQueryBase, IOperation
{
	public void Execute(ParamSource input)
	{
		// save values into global context
		this.Configure(input, true);

		// get the Filesource
		string fileSource = input.eo("FileSource");
		string url = input.eo("URL");

		// if neither the URL nor the file source is set, return an exception
		if(StringUtil.wb(url) && StringUtil.wb(fileSource))
			throw LocalizedMessages.CreateException("", "Either the URL or the Filesource needs to be specified to upload {0}.", new object[] { "videos" });

		
		if(StringUtil.wb(url))
		{
		   this.Params.rB("Source", fileSource);
		   this.Params.rB("OverrideContentType", "");
		}
		else
		    this.Params.rB("Source", url);

		    
		this.Params.rB("Target", input.eo("Target"));
		this.Params.rB("MediaType", "videos");
		this.Params.rB("caption", input.eo("caption"));
		this.Params.rB("title", input.eo("title"));

		try
		{
			((IRequestExecutor)input).Tr(new MediaUploadOperation(), this.Params);
		}  catch(FacebookException ex) { 
			
            if(StringUtil.wh(StringUtil.XR(ex)).Contains("unknown error occurred"))
            {
                throw LocalizedMessages.CreateException("500", "Facebook could not upload the media. Please try again later.", new object[] { "" });
            }
           
			throw ex;
		}
	}


	// @return a string representing information about the procedure
	public string GetDescription()
	{
		string result = null;

		return result;
	}
}
}
