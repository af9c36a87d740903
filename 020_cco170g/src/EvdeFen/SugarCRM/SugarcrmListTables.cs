/*
 * Lists the available SugarCRM tables: handle sets up the service, adds the operation string to
 * the service info and passes the work to a SugarcrmListTablesHandler. execute returns a fixed
 * rsb:info description of the outputs, which are TableName plus any other values.
 */
using System.Text;

namespace EvdeFen.SugarCRM
{
	internal class SugarcrmListTables : CoreOperationProcessorWithHandler, SugarcrmInterface
	{
		public void handle(WSOperationData opData)
		{
			_setUpService(opData);
			
			CoreUtils.AddOperationString(opData.getOperationValue(), _serviceInfo, false);
			
			opData.HandledOperation(new SugarcrmListTablesHandler(), _serviceInfo);
		}
		
		public string execute()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
			builder.Append("<output name='TableName'      desc='Id of the returned entity.' />");      
			builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.Append("</rsb:info>");
			string results = builder.ToString();
			return results;
		}
		
	}
}
