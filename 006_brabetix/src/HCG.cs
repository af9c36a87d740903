/*
 * Updates one option set value through the CRM connection. It checks the inputs, then runs a
 * request whose result rows come back through jG into the results list. The executor a prepares
 * shared state with P, holds the static read lock for the whole run, logs in with e, and calls
 * UpdateOptionSet. If the request fails because the security token expired, it forces a new login
 * and runs the update once more. GetColumnNames reuses the same results list, so each request
 * clears it before running.
 */
using EvdeFen.Sql;
using EvdeFen;

namespace brabetix
{
	internal class HCG : HOU, CJ, Gy
	{
		/* Contains data */
		private CPx results;

		public HCG()
		{
			// results starts empty; rows arrive only through the jG callback, which UF invokes
			// with this object passed as its Gy.
			results = new CPx();
		}

		/* Message passing */
		public void jG(CIx row)
		{
			/* Add the current item to the collection. */
			results.Add(row);
		}

		/*===================================================================================
		 * CAB file call method
		 *===================================================================================*/
		public string T()
		{
			CDB sb = new CDB();
			// Any input name is accepted, since the operation reads Table, ColumnName,
			// OptionSetInt, OptionSetString and DisplayName from the call.
			sb.mI("<rsb:info       desc='Executes the optionset table&apos;s post method.'>");
			sb.mI("<input name='*' desc='Inputs may vary for various operations.' />");
			sb.mI("</rsb:info>");

			string cab = sb.ToString();

			return cab;
		}

		/*===================================================================================
		 * Executor Method
		 *===================================================================================*/
		public void a(CvN connection)
		{
			// P must run first because it sets bnb, bnc, bni, R and the log path bnh, which the
			// rest of this method and UpdateOptionSet read.
			P(connection);
			try
			{
				// O briefly swaps this read lock for the write lock during a fresh login and takes
				// the read lock back before returning, so the finally block always has a read lock
				// to release.
				HOU.T.Q();
				if (!RO.wX(bnh))
				{
					Ha.K(bnh).m(4, "[Connection: {0}] Acquired read lock", new string[] { this.R.Cn("connectionid") });
				}

				// Logs in, or reuses the stored login for this url, user and password while it is
				// still valid.
				e();

				UpdateOptionSet();
			}
			catch (JI ex)
			{
				// This condition is added to handle when the Authentication token expires on CRM,
				// and the connection needs to be re-authenticated.
				if (RO.sQ(ex.r(), "The security context token is expired or is not valid"))
				{
					// Clearing the stored expiry and calling O(true) bypasses the stored login and
					// forces a fresh one. The update then runs once more, and a second failure
					// propagates to the caller.
					bnc.SetConnectionProperty("_expiredtime", "");
					this.O(true);
					UpdateOptionSet();
				}
				else
				{
					throw HRQ.A("CoreException", RO.fM(ex));
				}
			}
			finally
			{
				HOU.T.t();
				if (!RO.wX(bnh))
				{
					Ha.K(bnh).m(4, "[Connection: {0}] Released read lock", new string[] { this.R.Cn("connectionid") });
				}
			}
		}

		/*===================================================================================
		 * Updates a single option set value.
		 *===================================================================================*/
		private void UpdateOptionSet()
		{
			SqlUpdateStatement statement = this.I.GetUpdate();

			// Only an update without a select part is handled; otherwise the else branch throws,
			// since several rows could match.
			if (statement.GetSelect() == null)
			{
				string table = bnb.CC("Table");
				string columnName = RO.wR(bnb.CC("ColumnName"));
				string optionSetInt = bnb.CC("OptionSetInt");
				string optionSetString = bnb.CC("OptionSetString");

				// OptionSetInt is required whether or not a Table is given.
				if (RO.wX(optionSetInt))
				{
					throw new JI("CoreException", "The Column 'OptionSetValue' is invalid.");
				}

				// With no Table the value belongs to a global option set named by DisplayName.
				// With a Table, OptionSetString is also required and the column must exist on that
				// table.
				if (RO.wX(table))
				{
					string displayName = bnb.CC("DisplayName");
					this.R.Wl(HJO.Od, displayName);
				}
				else
				{
					if (RO.wX(optionSetString))
					{
						throw new JI("CoreException", "The Column 'OptionSetString' is invalid.");
					}

					string tableName = m.b(table);
					CCa<string, string> columns = this.GetColumnNames(tableName);

					// Keys are internal column names, so ColumnName must be given in that form; a
					// display name fails this check.
					if (!columns.ContainsKey(columnName))
					{
						throw new JI("CoreException", RO.so("The column {0} does not belong to the table {1}.", new string[] { columnName, tableName }));
					}

					this.R.Wl(HJO.I, tableName);
				}

				this.R.Wl(HJO.Op, columnName);
				this.R.Wl(HJO.Wn, optionSetInt);
				this.R.Wl(HJO.WY, optionSetString);

				// GetColumnNames left its own rows in results, so they are cleared before the
				// update request refills the list.
				results.Clear();
				((Cvw)(object)bnb).UF(bni.VE(), this.R, (Gy)this);

				for (int i = 0; i < results.f(); i++)
				{
					CIx row = (CIx)results.w(i);

					// A successful row writes the table, column and value outputs back to bnb and
					// calls CX. The first failed row throws with its errormessage. TableName
					// receives the raw Table input, not the name mapped by m.b.
					if (RO.K(row.Cn("success"), false))
					{
						bnb.WU("TableName", table);
						bnb.WU("ColumnName", columnName);
						bnb.WU("OptionSetInt", optionSetInt);
						bnb.CX();
					}
					else
					{
						throw new JI("CoreException", row.Cn("errormessage"));
					}
				}
			}
			else
			{
				throw new JI("CoreException", "The Global OptionSet exists multi-rows, Please specify one of the rows");
			}
		}

		/*===================================================================================
		 * Returns the display names of the table's columns keyed by internal column name.
		 *===================================================================================*/
		private CCa<string, string> GetColumnNames(string tableName)
		{
			results.Clear();
			this.R.Wl("table", tableName);

			CCa<string, string> columns = new CCa<string, string>();
			((Cvw)(object)bnb).UF(new HCa(), this.R, (Gy)this);

			for (int i = 0; i < results.f(); i++)
			{
				CIx row = (CIx)results.w(i);
				string displayName = row.Cn("crmdisplayname");
				string internalName = row.Cn("InternalColumnName");

				// Rows missing either name are dropped. For example, InternalColumnName
				// 'statuscode' with crmdisplayname 'Status Reason' adds the key 'statuscode'.
				if (!RO.wX(displayName) && !RO.wX(internalName))
				{
					columns.M(internalName, displayName);
				}
			}

			return columns;
		}
	}
}
