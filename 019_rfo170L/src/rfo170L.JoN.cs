/*
 * Deletes records of the statement's table. V calls this.i(this) when po.em gives true for the
 * usebulkapi connection property, and this.d("salesforceDeleteRow", this) otherwise. When neither
 * returns true, V collects ids from an IN condition on id in the WHERE clause, or else from the
 * comma-separated id input, and sends them through cdl.KH with a JJm. TO adds returned rows to S,
 * and the output comes from this.o(S) on the d path or from ReturnFirstResult otherwise.
 */
namespace rfo170L
{
	using EvdeFen.Sql;


	internal class JoN : Joi, cm, Sk
	{
		public void V(cQo cdl)
		{
			base.f(cdl);
            bool flag = false;
            bool flag2 = false;

            this.G.TH("objectname", this.bry.GetStatement().GetTableName());

            string text2 = this.j.GetConnectionProperty("usebulkapi");
            bool flag3 = po.em(text2, false);
            if (flag3)
            {
                flag = this.i(this);
            }
            else
            {
                flag2 = this.d("salesforceDeleteRow", this);
            }
            if (!flag && !flag2)
            {
                // Ids from the criteria take priority, and the id input is read only when
                // AddCriteriaIds returns false.
                bool flag4 = this.AddCriteriaIds(this.bry.GetDelete().GetCriteria());
                if (!flag4)
                {
                    string[] array = po.eh(this.L.WY("id"), ",");
                    // When po.eh returns null or an empty array for the id input, mw sf:delete is
                    // thrown before any request.
                    bool flag5 = array == null || array.Length == 0;
                    if (flag5)
                    {
                        throw new mw("sf:delete", "The ID of the record must be specified to delete it.");
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Every id is set under the same key "id#", so the input "a,b" gives two
                        // TH calls with that key.
                        this.G.TH("id#", array[i]);
                    }
                }
                this.G.TH("connectionobject", this.u);
                this.S.Clear();
                cdl.KH(new JJm(), this.G, this);
            }
            
            // Only a true result from d ends with this.o(S); the bulk path and the JJm request
            // both end with ReturnFirstResult, which outputs at most one row.
            if (flag2)
            {
                this.o(this.S);
            }
            else
            {
                this.ReturnFirstResult(this.S);
            }
		}

		public string R()
		{
            crZ buffer = new crZ();
            buffer.FV("<rsb:info                     desc='Executes a delete.'>");
            buffer.FV("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.FV("<output name='id'             desc='Id of the deleted entity.' />");
            buffer.FV("<output name='*'              desc='Entities may be returned with additional values.' />");
            buffer.FV("</rsb:info>");
            string str = buffer.ToString();
            return str;

        }

		public void TO(cSp sdev)
		{
            cQt row = ((cSH)(object)sdev).q();
            this.S.Add(row);
		}

		/// <summary>
		/// Only results.x(0) is used, giving one output row with its id and its sf:success value
		/// under the key "successs"; when results.t() is not above zero, nothing is output.
		/// </summary>
		private void ReturnFirstResult(crp results)
		{
			if (results.t() > 0)
			{
                cQt first = (cQt)results.x(0);
                this.L.TR("id", first.g("id"));
                this.L.TR("successs", first.g("sf:success"));
                this.L.WD();
            }
		}

		/// <summary>
		/// For an And condition, recurses into the left side and then the right; because of ||, the
		/// right side is skipped once the left returns true. Any other logical operator returns
		/// false. A criteria counts only when its operator is IN, QQ.d accepts it and po.ey matches
		/// its column to "id". In WHERE Id IN ('a','b') AND Name = 'x', a and b come from the left
		/// side.
		/// </summary>
		private bool AddCriteriaIds(SqlExpression exp)
		{
			bool flag = false;
			if (exp is SqlCondition)
			{
                SqlCondition cnd = (SqlCondition)exp;
                SqlLogicalOperator logic = cnd.GetLogicOp();
                if (logic == SqlLogicalOperator.And)
				{
					return this.AddCriteriaIds(cnd.GetLeft()) || this.AddCriteriaIds(cnd.GetRight());
				}
			}
			else if (exp is SqlCriteria)
			{
				SqlCriteria crlt = (SqlCriteria)exp;
				ComparisonType op = crlt.GetOperator();
				if (op != ComparisonType.IN)
				{
					return false;
				}
				Si expr = new Si();
                Si expr2 = new Si();
                if (QQ.d(crlt, expr, expr2, QQ.q(this.L, this.L.WY("table")), op, "") && po.ey(expr.Xz().GetColumnName(), "id"))
				{
					// flag becomes true only when expr2.TR().g() is above zero, and each value
					// from its enumerator is set under "id#".
					flag = expr2.TR().g() > 0;
					using (crG<string> enumerator = expr2.TR().A())
					{
						while (enumerator.MoveNext())
						{
							string current = enumerator.Current;
							this.G.TH("id#", current);
						}
					}
				}
			}
			return flag;
		}

	}
}
