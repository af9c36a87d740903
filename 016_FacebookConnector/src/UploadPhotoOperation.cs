namespace FacebookConnector {
using EvdeFen.Sql;

// Uploads a photo to Facebook.
internal class UploadPhotoOperation : PagedQueryBase, IOperation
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
			throw LocalizedMessages.CreateException("", "Either the URL or the Filesource needs to be specified to upload {0}.", new object[] { "photos" });

		
		if(StringUtil.wb(url))
		{
		   this.Params.rB("Source", fileSource);
		   this.Params.rB("OverrideContentType", "");
		}
		else
		    this.Params.rB("Source", url);

		    
		this.Params.rB("Target", input.eo("Target"));
		this.Params.rB("MediaType", "photos");
		this.Params.rB("caption", input.eo("caption"));
		this.Params.rB("published", input.eo("Publish"));
		
		 ((IRequestExecutor)input).Tr(new MediaUploadOperation(), this.Params);
	}


	// @return a string representing information about the procedure
	public string GetDescription()
	{
		string result = null;

		return result;
	}
}
}
