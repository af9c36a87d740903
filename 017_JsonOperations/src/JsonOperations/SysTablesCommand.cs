/*
 * Reports table names: the connection's TableName property when Op is false for it; otherwise the
 * fixed name JSONData when both uri and jsonpath pass the Op check. When neither holds, no row is
 * sent. Each row is set with S.We and sent with S.PO, after Execute has called o.
 */
using System.Text;

namespace JsonOperations { 
	internal class SysTablesCommand : CommandBase, ICommand
	{
		#region Operation Implementations
		
		public string Describe()
		{
			StringBuilder retval = new StringBuilder();
			retval.Append("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
			retval.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			retval.Append("<output name='tablename'      desc='The name of the returned table.' />");
			retval.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			retval.Append("</rsb:info>");
			return retval.ToString();
		}
		
		public void Execute(ICommandContext objInfo)
		{
			 
			o(objInfo);
			
			ReportTables(objInfo);
		}
		
		public void ReportTables(ICommandContext objInfo)
		{

			if (!OperationUtils.Op(base.r.GetConnectionProperty("TableName")))
			{
				S.We("tablename", base.r.GetConnectionProperty("TableName"));
				S.PO();
			}
			else
			{
				if (!OperationUtils.Op (P.PG ("uri")) && !OperationUtils.Op (P.PG ("jsonpath"))) {
					S.We ("tablename", "JSONData");
					S.PO ();
				}
			}
		}
		#endregion	
	}

}
