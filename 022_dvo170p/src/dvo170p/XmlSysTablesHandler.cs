/*
 * Reports at most one table name, each report followed by h.lJ(). The connection's TableName
 * property is used when oU.Pd on it is false. Otherwise "XMLData" is used when oU.Pd is false for
 * both uri and xpath. In any other case nothing is reported.
 */
using EvdeFen.Sql;

namespace dvo170p
{
	class XmlSysTablesHandler : YQN, PN
	{
		public string p()
		{
			PAE builder = new PAE();
			builder.Ka("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
			builder.Ka("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.Ka("<output name='tablename'      desc='The name of the returned table.' />");
			builder.Ka("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.Ka("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
		public void e(PvS input)
		{
			F(input);
			this.D(input);
		}
		public void D(PvS input)
		{
			bool flag = oU.Pd(this.bov.GetConnectionProperty("TableName"));
			if (!flag)
			{
				h.QB("tablename", this.bov.GetConnectionProperty("TableName"));
				this.h.lJ();
			}
			else
			{
				flag = (oU.Pd(this.M.lg("uri")) || oU.Pd(this.M.lg("xpath")));
				if (!flag)
				{
					h.QB("tablename", "XMLData");
					this.h.lJ();
				}
			}
		}
	}
}
