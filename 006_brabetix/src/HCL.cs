/*
 * Runs a DELETE through the remote service, either by key for one record or in batches for key
 * values selected from another table. a holds the shared read lock around e and ExecuteWithRetry,
 * and only listmember and campaignitem accept a DELETE with a SELECT. Responses come back through
 * the jG callback into vUResults, which each path clears before calling UF and reads afterwards.
 */
using System;
using System.Web;

using EvdeFen.Sql;

using brabetix;

namespace brabetix {
	internal class HCL : HOU, CJ, Gy {
		public string T() {
			CDB sb = new CDB();
			sb.mI("<rsb:info       desc='Executes the delete method.'>");
			sb.mI("<input name='*' desc='Inputs may vary for various operations.' />");
			sb.mI("</rsb:info>");
			string info = sb.ToString();
			return info;
		}

		/// <summary>
		/// The lock taken by HOU.T.Q() is released in finally, even when the retry fails. Logging
		/// happens only when bnh is non-empty.
		/// </summary>
		public void a(CvN oc) {
			P(oc);

			try {
				HOU.T.Q();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", R.Cn("connectionid"));
				}

				e();
				ExecuteWithRetry(oc, bni);
			} catch (JI ex) {
				// An expired token gets exactly one retry after re-authentication, and a failure
				// of that retry is not caught here. Every other JI is rethrown through HRQ.A.
				if (RO.sQ(ex.r(), "The security context token is expired or is not valid")) {
					// Reset expiration token to reject the connection since it does not work
					bnc.SetConnectionProperty("_expiredtime", "");
					O(true);	// Force authentication since connection was reset
					ExecuteWithRetry(oc, bni);
				} else {
					throw HRQ.A("CoreException", RO.fM(ex));
				}
			} finally {
				HOU.T.t();
				if (!RO.wX(bnh)) {
					Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", R.Cn("connectionid"));
				}
			}
		}

		private void ExecuteWithRetry(CvN oc, HOs delete) {
			try {
				EvdeFen.Sql.SqlStatement stmt = I.GetStatement();
				if (stmt is EvdeFen.Sql.SqlDeleteStatement) {
					EvdeFen.Sql.SqlDeleteStatement dStmt = I.GetDelete();
					if (dStmt.GetSelect() == null) {
						ExecuteSimpleDelete(dStmt, delete);
					} else {
						// An empty server version skips the check. A known version below 6.0
						// rejects the DELETE with a SELECT before any request is sent.
						string crmServerVersion = R.Cn("serverversion");
						if (!RO.wX(crmServerVersion) && HCI.CompareVersion(crmServerVersion, "6.0") < 0) {
							throw new JI("CoreException", "Upsert queries (UPDATE-SELECT) are not supported in CRM 2011.");
						} else {
							ExecuteBulkDelete(dStmt, delete);
						}
					}
				}
			} catch (JI ex) {
				throw ex;
			}
		}

		internal Ix vTableMappingInfo(EvdeFen.Sql.SqlDeleteStatement dStmt) {
			EvdeFen.Sql.SqlTable sqlTable = dStmt.GetTable();
			string schemaName = sqlTable.GetSchema();
			string catalogName = sqlTable.GetCatalog();
			Ix mapping = new Ix(UJ.B(bnc, catalogName, schemaName, sqlTable.GetName()));
			return mapping;
		}

		/// <summary>
		/// Succeeds only when the criteria is a single comparison of the form key column = literal.
		/// Any other shape, a non-key column or a different operator leaves noIds false and raises
		/// the "Id must be specified" error.
		/// </summary>
		private void ExecuteSimpleDelete(EvdeFen.Sql.SqlDeleteStatement dStmt, HOs delete) {
			try {
				bool noIds = false;
				Ix mapping = vTableMappingInfo(dStmt);
				EvdeFen.Sql.SqlConditionNode n = dStmt.GetCriteria();
				if (n is EvdeFen.Sql.SqlCriteria) {
					EvdeFen.Sql.SqlCriteria c = (EvdeFen.Sql.SqlCriteria) n;

					string op = c.GetOperatorAsString();
					if (op.Equals("=")) {
						if (c.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
							if (c.GetRight() is EvdeFen.Sql.SqlValueExpression) {
								EvdeFen.Sql.SqlGeneralColumn left = (EvdeFen.Sql.SqlGeneralColumn) c.GetLeft();
								if (mapping.w(left.GetColumnName()).GetIsKey()) {
									EvdeFen.Sql.SqlValueExpression right = (EvdeFen.Sql.SqlValueExpression) c.GetRight();
									string idValue = right.Evaluate().GetValueAsString(null);

									CJ request = null;
									if (RO.sQ(dStmt.GetTableName(), "listmember") || RO.sQ(dStmt.GetTableName(), "campaignitem")) {
										EvdeFen.Sql.ColumnInfo columnInfo = mapping.w(left.GetColumnName());
										// Here the Id packs several keys separated by "|". With
										// extraCombineKey "a,b", the Id "x|y|z" sets the
										// SourceColumnName column to x, a to y and b to z. On a
										// count mismatch none are set, but the request is still
										// sent.
										string[] idArr = RO.sN(idValue, "|");
										string[] combineKeyArrs = RO.sN(columnInfo.GetExtraInfo("extraCombineKey"), ",");
										if (idArr.Length == combineKeyArrs.Length + 1) {
											R.Wl(columnInfo.GetExtraInfo("SourceColumnName"), idArr[0]);
											for (int i = 0; i < combineKeyArrs.Length; i++) {
												R.Wl(combineKeyArrs[i], idArr[i + 1]);
											}
										}
										if (RO.sQ("listmember", dStmt.GetTableName())) {
											request = delete.VW();
										} else if (RO.sQ("campaignitem", dStmt.GetTableName())) {
											request = delete.Vo();
										}
									} else {
										request = delete.Vj();
										R.Wl(HJO.LL, idValue);
										string rawTable = dStmt.GetTableName();
										string tableName = m.b(rawTable);
										R.Wl(HJO.I, tableName);
									}

									// jG collects the results during UF. Each response must report
									// success, otherwise its errormessage is thrown, and each
									// successful response adds an output row with Id and success.
									vUResults.Clear();
									((Cvw) bnb).UF(request, R, this);

									for (int i = 0; i < vUResults.f(); i++) {
										CUR response = (CUR) vUResults.w(i);
										bool success = RO.K(response.M("success"), false);
										if (success) {
											bnb.WU("Id", idValue);
											bnb.WU("success", "true");
										} else {
											throw new JI("CoreException", response.M("errormessage"));
										}
										bnb.CX();
									}
									noIds = true;
								}
							}
						}
					}
				}
				if(!noIds) {
					throw HRQ.A("CoreException", "The Id must be specified to delete an entity in Dynamics CRM.");
				}
			} catch (JI ex1) {
				throw ex1;
			} catch (Exception ex) {
				throw new JI("CoreException", CKN.K(ex));
			}
		}

		private void ExecuteBulkDelete(EvdeFen.Sql.SqlDeleteStatement dStmt, HOs delete) {
			try {
				int eBulkSize = s();
				string tableName = dStmt.GetTableName();
				bool DELETE_BULK_SUPPORTED_TABLE = RO.sQ(tableName, "listmember") || RO.sQ(tableName, "campaignitem");
				if (!DELETE_BULK_SUPPORTED_TABLE) {
					throw HRQ.A("ExecuteDeleteException", "The table '{0}' does not support BULK operations.", tableName);
				}
				b("LastResultInfo");
				EvdeFen.Sql.SqlQueryStatement selectStmt = dStmt.GetSelect();
				Ix mapping = vTableMappingInfo(dStmt);

				CIx[] rows = M(selectStmt.GetTableName());
				int count = rows.Length;
				// This is the ceiling of count / eBulkSize. For example, 250 rows with a size of
				// 100 give 3 batches: rows 0–99, 100–199 and 200–249.
				int batchedRows = count % eBulkSize == 0 ? count / eBulkSize : count / eBulkSize + 1;

				//find the first key column
				string firstUniqueColumn = "";
				// Only the first selected column that the delete table's mapping marks as key is
				// sent. If none is marked, the column name stays empty.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cols = selectStmt.GetColumns();
				for (int i = 0; i < cols.Size(); i++) {
					EvdeFen.Sql.SqlColumn c = cols.Get(i);
					if (mapping.w(c.GetColumnName()).GetIsKey()) {
						firstUniqueColumn = c.GetColumnName();
						break;
					}
				}

				// vUResults is cleared once, so responses from every batch accumulate and reach u
				// together after the loop. The same request object is reused for each batch.
				vUResults.Clear();
				CJ svcRub = delete.VV();
				for (int i = 0; i < batchedRows; i++) {
					FillBatch(rows, i * eBulkSize, (i + 1) * eBulkSize - 1, firstUniqueColumn, dStmt);

					((Cvw) bnb).UF(svcRub, R, this);
				}

				b(selectStmt.GetTableName());
				u(vUResults);
			} catch (JI ex1) {
				throw ex1;
			} catch (Exception ex) {
				throw new JI("CoreException", CKN.K(ex));
			}
		}

		/// <summary>
		/// Writes the mapped entity name and key value for rows lower..upper at their absolute row
		/// indexes, then entitycount and entitystartindex. For the last of 250 rows in batches of
		/// 100, lower 200 and upper 299 give count 50 and start 200.
		/// </summary>
		private void FillBatch(CIx[] rows, int lower, int upper, string firstUniqueColumn, EvdeFen.Sql.SqlDeleteStatement dStmt) {
			if (rows.Length < lower) {
				return;
			}
			int count = 0;
			string tableName = dStmt.GetTableName();
			for (int i = lower; i <= upper && i < rows.Length; i++) {
				CIx row = rows[i];
				string uniqueValue = row.Cn(firstUniqueColumn);
				string listMemberType = m.b(tableName);
				R.UH(HJO.I, listMemberType, i);
				R.UH(HJO.m, uniqueValue, i);
				count += 1;
			}
			R.Wl("entitycount", "" + count);
			R.Wl("entitystartindex", "" + lower);
		}

		/// <summary>
		/// This is the callback for both delete paths. It stores the row returned by s() on the CIt
		/// result, not the result itself.
		/// </summary>
		public void jG(CIx result) {
			CUR cpxRow = ((CIt) result).s();
			vUResults.Add(cpxRow);
		}

		internal CPx vUResults = new CPx();
	}
}
