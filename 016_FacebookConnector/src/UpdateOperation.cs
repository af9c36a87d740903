namespace FacebookConnector {
using EvdeFen.Sql;

// Performs a FacebookOps operation.
internal class UpdateOperation : PagedQueryBase, IOperation, IOperationInfo
{
	// interface method to startup the command
	// and process the query parameters
	public void Execute(ParamSource input)
	{
		this.Initialize(input);

		// check for and perform command chaining
		if (ConnectionHelper.E(Connection))
		{
			ConnectionHelper.q(Context, Connection, Params);
		}

		this.LoadColumns(); // get the variables from the resultset
		this.TryMapFields(); // set internal variables

		// perform the callout
		try
		{this.SendRequest(new WallPostOperation(), this.Params, this);}
		catch(WrappedException ex)
		{throw new WrappedException(ex);}

		// finalise stuff
		this.FetchAll();
    }


	// @return a string representing information about the procedure
	public string GetDescription()
	{
		DescriptionBuilder description = new DescriptionBuilder();
		description.DQ("<rsb:info                     desc='Performs a FacebookOps operation.'>");
		description.DQ("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
		description.DQ("<output name='id'             desc='Id of the returned entity.' />");
		description.DQ("<output name='*'              desc='Entities may be returned with many values.' />");
		description.DQ("</rsb:info>");

		string result = description.ToString();

		return result;
	}

	public void AddRow(EntityRecord record)
	{
		ResultItem item = ((IRowAdapter)record).K();
		Results.Add(item);
	}
}
}
