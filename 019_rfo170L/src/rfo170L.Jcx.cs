/*
 * Lists indexes for a table. V reads the columns of the tablename input through QQ.U and, for each
 * column whose isindexed extra info po.em turns into true, passes one row to L. Each row holds
 * IndexName, ColumnName, IsUnique from isunique, IsPrimary from GetIsKey, Type "3" and SortOrder
 * "A". R returns null.
 */
namespace rfo170L
{
	using EvdeFen.Sql;
	using System;

	internal class Jcx : Joi, cm
	{
		public void V(cQo cdl)
		{
			base.f(cdl);

            string text = cdl.WY("tablename");
            ColumnInfo[] columns = QQ.U(this.j, null, null, text);
            for (int i = 0; (i != columns.Length); i++)
            {
                ColumnInfo info = columns[i];
                if (po.em(info.GetExtraInfo("isindexed"), false))
                {
                    // A column Email gives IndexName "Email_Index", and IsUnique and IsPrimary
                    // carry C# bool strings such as "True" or "False".
                    this.L.TR("IndexName", info.GetColumnName() + "_Index");
                    this.L.TR("ColumnName", info.GetColumnName());
                    this.L.TR("IsUnique", "" + po.em(info.GetExtraInfo("isunique"), false));
                    this.L.TR("IsPrimary", "" + info.GetIsKey());
                    this.L.TR("Type", "3");
                    this.L.TR("SortOrder", "A");
                    this.L.WD();
                }
            }
        }

		public string R()
		{
            string str = null;
            return str;
		}
	}
}
