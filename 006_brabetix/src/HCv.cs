/*
 * Adds an option set value after checking its inputs, with the same read lock, logging at level 4
 * and single retry on an expired token as the delete operation. ExecuteBulkInsert requires
 * OptionSetInt and ColumnName. Given a Table, it checks that the column exists on that table and
 * that the value is one of the column's option set ints, using two lookup operations whose rows
 * return through jG into vSrd. vSrd is shared by all three UF calls, so each clears it first.
 */
using System;
using System.Web;

using EvdeFen.Sql;

using brabetix;

namespace brabetix {
	internal class HCv : HOU, CJ, Gy {
		private CPx vSrd;
		public HCv():base() {
			vSrd = new CPx();
		}

		public string T() {
			CDB sb = new CDB();
			sb.mI("<rsb:info       desc='Executes the post method of the optionset table.'>");
			sb.mI("<input name='*' desc='Inputs may vary for various operations.' />");
			sb.mI("</rsb:info>");
			string info = sb.ToString();
			return info;
		}

		public void jG(CIx result) {
			vSrd.Add(result);
		}

		public void a(CvN oc) {
			P(oc);

			try {
				HOU.T.Q();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(4, "[Connection: {0}] Acquired read lock", R.Cn("connectionid"));
				}

				e();

				ExecuteBulkInsert();
			} catch (JI ex) {
				if (RO.sQ(ex.r(), "The security context token is expired or is not valid")) {
					// Reset expiration token to reject the connection since it does not work
					bnc.SetConnectionProperty("_expiredtime", "");
					O(true);	// Force authentication since connection was reset

					ExecuteBulkInsert();
				} else {
					throw HRQ.A("CoreException", RO.fM(ex));
				}
			} finally {
				HOU.T.t();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(4, "[Connection: {0}] Released read lock", R.Cn("connectionid"));
				}
			}
		}
		private void ExecuteBulkInsert() {
			EvdeFen.Sql.SqlDeleteStatement dStmt = I.GetDelete();
			// Only a statement without a SELECT is handled; otherwise the BULK error names
			// OptionSetInfo.
			if (dStmt.GetSelect() == null) {
				string op = bnb.CC("Table");
				string colName = RO.wR(bnb.CC("ColumnName"));
				string optionSetInt = bnb.CC("OptionSetInt");
				if (RO.wX(optionSetInt)) {
					throw new JI("CoreException", "The Column 'OptionSetValue' is invalid.");
				}
				if (RO.wX(colName)) {
					throw new JI("CoreException", "The 'ColumnName' must specified.");
				}
				// Without a Table input, the column goes into HJO.OJ and neither lookup runs, so
				// no column or value check happens.
				if (RO.wX(op)) {
					R.Wl(HJO.OJ, colName);
				} else {
					string tableName = m.b(op);
					CCa<string, string> mapping = GetColumnMapping(tableName);
					// The mapping keys are InternalColumnName values, so ColumnName must match the
					// internal name, not the display name.
					if (!RO.wX(colName) && !mapping.ContainsKey(colName)) {
						throw new JI("CoreException", RO.so("The column {0} does not belong to the table {1}.", colName, tableName));
					}
					CCU<string> optionSetInts = GetOptionSetInts(tableName, colName);
					if (!optionSetInts.Contains(optionSetInt)) {
						throw new JI("CoreException", RO.so("The OptionSetInt '{0}' doesn't belong to Column '{1}'.", optionSetInt, colName));
					}
					R.Wl(HJO.I, tableName);
					R.Wl(HJO.Op, colName);
				}
				R.Wl(HJO.Wn, optionSetInt);

				// Cleared after both lookups so their rows don't mix with this request's results.
				// The echoed TableName is the raw Table input, not the mapped name.
				vSrd.Clear();

				((Cvw) bnb).UF(bni.VR(), R, this);

				for (int i = 0; i < vSrd.f(); i++) {
					CIx result = (CIx) vSrd.w(i);
					bool success = RO.K(result.Cn("success"), false);
					if (!success) {
						throw new JI("CoreException", result.Cn("errormessage"));
					}
					bnb.WU("TableName", op);
					bnb.WU("ColumnName", colName);
					bnb.WU("OptionSetInt", optionSetInt);
					bnb.CX();
				}
			} else {
				throw new JI("CoreException", RO.so("The table '{0}' does not support BULK operations.", "OptionSetInfo"));
			}
		}

		private CCa<string, string> GetColumnMapping(string tableName) {
			vSrd.Clear();

			// Unlike GetOptionSetInts, this call passes R itself, with table set on it.
			R.Wl("table", tableName);

			CCa<string, string> mapping = new CCa<string, string>();

			((Cvw) bnb).UF(new HCa(), R, this);
			for (int i = 0; i < vSrd.f(); i++) {
				CIx result = (CIx) vSrd.w(i);
				string crmDisplayName = result.Cn("crmdisplayname");
				string internalColumnName = result.Cn("InternalColumnName");
				if (RO.wX(crmDisplayName) || RO.wX(internalColumnName)) {
					continue;
				}
				mapping.M(internalColumnName, crmDisplayName);
			}

			return mapping;
		}

		/// <summary>
		/// Gets the allowed values for one column from HCN, passing a property set from bnb.CS()
		/// that is filled from R and given tablename and columnname. Rows with an empty value are
		/// skipped.
		/// </summary>
		private CCU<string> GetOptionSetInts(string tableName, string colName) {
			vSrd.Clear();

			CIx lookupProps = bnb.CS();
			lookupProps.Cz(R);
			lookupProps.Wl("tablename", tableName);
			lookupProps.Wl("columnname", colName);
			CCU<string> optionSetInts = new CCU<string>();
			((Cvw) bnb).UF(new HCN(), lookupProps, this);
			for (int i = 0; i < vSrd.f(); i++) {
				CIx result = (CIx) vSrd.w(i);
				string optionSetInt = result.Cn("OptionSetInt");
				if (RO.wX(optionSetInt)) {
					continue;
				}
				optionSetInts.Add(optionSetInt);
			}

			return optionSetInts;
		}
	}
}
