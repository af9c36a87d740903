/*
 * Checks that the supplied access token works by running a one-row AccountsQueryCommand for the
 * target me through the request executor. A failed token check, or any exception from the query,
 * ends in a TestConnectionException.
 */
using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// Checks a connection to Facebook.
internal class TestConnectionOperation : PagedQueryBase, IOperation
{
	public void Execute(ParamSource input)
	{
		// save values into global context
		this.Initialize(input);

		// validate AccessToken
		if(StringUtil.wb(this.Params.eZ("AccessToken")))
			throw LocalizedMessages.CreateException("TestConnectionException", "Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.", new object[0]);

		// This catch covers everything in the block, including an InvalidCastException when input
		// does not implement IRequestExecutor. It reports each one as TestConnectionException,
		// with the caught exception passed through StringUtil.XR into the message.
		try
		{
			// query for the authenticated user
			this.Params.rB("Target", "me");
			this.Params.rB("RelationType", "");
			this.Params.rB("Limit", "1");
			((IRequestExecutor)input).Tr(new AccountsQueryCommand(), this.Params);
		} catch(System.Exception ex) {
		    throw LocalizedMessages.CreateException("TestConnectionException", "Could not authenticate to Facebook: {0}.", new object[] { StringUtil.XR(ex) });
		}
	}


	// @return a string representing information about the procedure
	public string GetDescription()
	{
		DescriptionBuilder description = new DescriptionBuilder();
		description.DQ("<rsb:info                     desc='Tests the connection to Facebook.'>");
		description.DQ("<input name='*'               desc='No input should be necessary.' />");
		description.DQ("<output name='*'              desc='No output should be necessary.' />");
		description.DQ("</rsb:info>");

		string result = description.ToString();

		return result;
	}
}

}
