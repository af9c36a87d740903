/*
 * Tests a connection by asking it for its table list in handle: the test passes if the call
 * returns, and any exception is wrapped in a SugarcrmException with the stack trace as text;
 * execute returns an empty string.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// Implementes behavior for test connection.
	internal class SugarcrmTestConnection : CoreOperationProcessorWithHandler, SugarcrmInterface
	{
		private WSOperationData _opData;

		public string execute()
		{
			string sbResult = "";
			return sbResult;
		}
		
		public void handle(WSOperationData opData)
		{		
			_opData = opData;
			
			_setUpService(_opData);
			
			Connection conn = (Connection)opData.getInteractionValue("connection");
			try
			{
				TableInfo[] tables = conn.GetTables("", "");
			}
			catch (Exception e)
			{
				throw new SugarcrmException("", CommonUtils.GetStackTraceAsString(e));
			}
		}
	}
}
