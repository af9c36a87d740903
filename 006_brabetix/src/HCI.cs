/*
 * Runs SQL UPDATE statements against the table named in the parsed statement, and describes this
 * operation as XML through T. The entry point a calls HOU.T.Q() before the work and HOU.T.t()
 * afterwards; the logged messages call these acquiring and releasing a read lock. It then hands
 * off to L, which rejects two tables and asks GetCommandType to classify the SET columns. L then
 * routes the statement to a state, owner, single-row or batched update. Each route writes
 * parameters into R, clears the shared results list and calls UF on bnb with this instance as the
 * Gy argument. The single-row routes then write one output row per entry in results; the batched
 * route passes the collected results to u.
 */
using System;
using EvdeFen.Sql;
using EvdeFen;

namespace brabetix
{
	/// <summary>
	/// The class passes itself to UF as its Gy argument. jG is the member that fills results, which
	/// the update methods read after UF returns.
	/// </summary>
	internal class HCI : HOU, CJ, Gy
	{
		/// <summary>
		/// This method is called to generate the CAB file for the script table.
		/// </summary>
		/// <returns>Returns the corresponding CAB XML.</returns>
		public string T()
		{
			// Three lines are appended through mI, and the resulting text is returned unchanged.
			// The wildcard input name describes the operation as taking any inputs.
			CDB sb = new CDB();
			
			sb.mI("<rsb:info       desc='Executes the merge method.'>");
			sb.mI("<input name='*' desc='Inputs may vary for various operations.' />");
			sb.mI("</rsb:info>");
			
			string cab = sb.ToString();
			
			return cab;
		}

        /// <summary>
        /// Each single-row update method clears results before its UF call, so it then holds only
        /// that call's entries. UpdateBulk clears it once before all its batches, so entries build
        /// up across batches.
        /// </summary>
        internal CPx results = new CPx();
		/// <summary>
		/// The external entry point method.
		/// </summary>
		/// <param name="connection">The connection object.</param>
        public void a(CvN connection)
        {
            // P runs outside the try. If it fails, neither Q nor the finally block runs, so Q and
            // t stay paired.
            P(connection);
            try
            {
                // Every path after Q, including both rethrows, passes through the finally block
                // that calls HOU.T.t().
                HOU.T.Q();
                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(4, "[Connection: {0}] Acquired read lock", new string[] { this.R.Cn("connectionid") });
                }
                e();
                L(connection, bni);
            }
            catch (JI cE)
            {
                // The retry runs inside the catch block. If the second L call fails, that error
                // propagates without another retry, and the finally block still runs. The retry
                // first sets "_expiredtime" to an empty string and calls O(true).
                if (RO.sQ(cE.r(), "The security context token is expired or is not valid"))
                {
                    bnc.SetConnectionProperty("_expiredtime", "");
                    this.O(true);
                    L(connection, bni);
                }
                else
                {
                    // Any other JI is rethrown as a new "CoreException" built from RO.fM(cE).
                    throw HRQ.A("CoreException", RO.fM(cE));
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

        /// <summary>
        /// Runs the update statement.
        /// </summary>
        /// <param name="connection">The connection object.</param>
        /// <param name="operations">The available operations.</param>
		public void L(CvN connection, HOs operations)
		{
            try
            {
                SqlStatement query = I.GetStatement();
                SqlTable table = query.GetTable();

                // Both tables are refused before any parameters are written. UpdateSingle and
                // UpdateBulk repeat the check against statement.GetTableName().
                if (RO.sQ(table.GetName(), "listmember"))
                {
                    throw HRQ.A("CoreException", "The ListMember table does not support the update operation");
                }
                else if (RO.sQ(table.GetName(), "campaignitem"))
                {
                    throw HRQ.A("CoreException", "The CampaignItem table does not support the update operation.");
                }

                SqlUpdateStatement statement = null;

                // Statements that are not SqlUpdateStatement return with no output and no error.
                if (query is SqlUpdateStatement)
                {
                    statement = (SqlUpdateStatement)query;
                }
                else
                {
                    return;
                }

                // GetCommandType fills propList with the SET columns, keyed by lowercase column
                // name. Every update method below reads its columns from this list.
                CDR propList = new CDR();

                string schemaName = table.GetSchema();
                string catalogName = table.GetCatalog();

                CJ commandType = null;
                Ix dataObject = new Ix(UJ.B(bnc, catalogName, schemaName, table.GetName()));
                // This call can throw for a read-only column, or for state or owner columns mixed
                // with other columns, before anything is sent.
                commandType = GetCommandType(operations, dataObject, statement, propList);

                t(propList);

                // The order matters. HCx and HOI are handled before the select check, so an owner
                // update with a SELECT still goes down the single-row owner path. A null command
                // falls through to the select test.
                if (commandType is HCx)
                {
                    UpdateState(commandType, statement, dataObject, propList);
                }
                else if (commandType is HOI)
                {
                    UpdateOwner(commandType, statement, dataObject, propList);
                }
                else if (commandType is HFO)  // BULK-OPERATIONS
                {
                    // Example: a server version "5.0" compares below "6.0" and throws, while "9.1"
                    // passes. The same check is repeated in the last branch.
                    String ver = R.Cn("serverversion");
                    // The version parts are compared as numbers. An empty server version skips
                    // the check.
                    if (!RO.wX(ver) && CompareVersion(ver, "6.0") < 0)
                    {
                        throw new JI("CoreException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
                    }                    

                    UpdateBulk(commandType, statement, statement.GetSelect(), dataObject, propList);
                }
                else if (statement.GetSelect() == null)
                {
                    // This path is taken when no special columns were found and there is no
                    // SELECT. It uses the command from operations.VS().
                    UpdateSingle(operations.VS(), statement, dataObject, propList);
                }
                else
                {
                    String ver = R.Cn("serverversion");
                    if (!RO.wX(ver) && CompareVersion(ver, "6.0") < 0)
                    {
                        throw new JI("CoreException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
                    }

                    // UpdateBulk receives operations.VX() here. That value is not tested as HFO in
                    // this code, so UpdateBulk uses it with PrepareBatch.
                    UpdateBulk(operations.VX(), statement, statement.GetSelect(), dataObject, propList);
                }
            }
            catch(JI ex)
            {
                // JI errors pass through as they are. Any other exception becomes a
                // "CoreException" JI carrying the text from CKN.K(ex).
                throw ex;
            }
            catch(Exception ex)
            {
                throw new JI("CoreException", CKN.K(ex));
            }
		}

		/// <summary>
		/// Execute a single update statement against the data source.
		/// </summary>
		private void UpdateSingle(CJ command, EvdeFen.Sql.SqlUpdateStatement statement, Ix dataObject, CDR columns)
		{
			string tableName = statement.GetTableName();
			
			if(RO.sQ(tableName, "listmember"))
			{
				throw HRQ.A("CoreException", "The ListMember table does not support the update operation");
			}
			else if(RO.sQ(tableName, "campaignitem"))
			{
				throw HRQ.A("CoreExceptin", "The CampaignItem table does not support the update operation.");
			}

			
			// Only a single SqlCriteria is accepted as the condition. A condition node of any
			// other type is rejected with the same "Id must be specified" error.
			SqlConditionNode condNode = statement.GetCriteria();
			if(!(condNode is SqlCriteria))
			{
			    throw HRQ.A("CoreException", "The Id must be specified in an update.");
			}
			
			try
			{
				SqlCriteria ci = (SqlCriteria)condNode;

			    // Both names start as empty strings. A left side that is not a SqlGeneralColumn is
			    // checked below under an empty name. A right side that is not a SqlValueExpression
			    // leaves the id empty.
			    string leftName = "";
			    string rightName = "";
			    

			    if(ci.GetLeft() is SqlGeneralColumn)
			    {
			        leftName = ((SqlGeneralColumn)ci.GetLeft()).GetColumnName();
			    }

			    if(ci.GetRight() is SqlValueExpression)
			    {
			        SqlValueExpression value = (SqlValueExpression)ci.GetRight();
    			    rightName = value.Evaluate().GetValueAsString();
			    }
			    
			    // The condition must name a column that dataObject.y accepts and that is marked as
			    // key. The comparison operator is not inspected; only the column name and the
			    // value are used.
			    if(!dataObject.y(leftName) || (!dataObject.w(leftName).GetIsKey()))
			    {
			        throw HRQ.A("CoreException", "The Id must be specified in an update.");
			    }

			    this.R.Wl(HJO.I, m.b(tableName));
			    
			    this.R.Wl(HJO.LL, rightName);
                // Passing null as the row makes HCR.w use the values from the SET columns. The
                // flag argument is the same bnc.g(HJO.L, true) value that PrepareStateBatch names
                // dataMapping.
                string updateFields = HCR.w(null, dataObject, columns, bnc.g(HJO.L, true));
			    this.R.Wl(HJO.g, updateFields);
    			
                results.Clear();

                ((Cvw)(object)bnb).UF(command, this.R, (Gy)this);

				// One output row is written per result. A success writes the same R "Id" value for
				// each row. A failure writes errorcode and errormessage instead of throwing, and
				// CX still runs.
				for(int i = 0; i < results.f(); i++)
				{
					CUR tempcur = (CUR)results.w(i);
					bool tempbo = RO.K(tempcur.M("success"), false);
			    
					if(tempbo)
					{
					    bnb.WU("Id", this.R.Cn("Id"));
					}
					else
					{
					    bnb.WU("errorcode", tempcur.M("errorcode"));
					    bnb.WU("errormessage", tempcur.M("errormessage"));
					}
			

					bnb.CX();
				}
			}
			catch(JI hpe)
			{
			    throw hpe;
			}
			catch(Exception ex)
			{
			    throw new JI("CoreException", CKN.K(ex));   
			}
		}

        /// <summary>
        /// Execute a single update of the owner against the data source.
        /// </summary>
        private void UpdateOwner(CJ command, EvdeFen.Sql.SqlUpdateStatement statement, Ix dataObject, CDR columns)
        {
            String ownerLogicalName = null;
            String ownerId = null;

            // The condition and key checks are the same as in UpdateSingle. UpdateOwner differs in
            // how the table and the owner values are written.
            SqlConditionNode condNode = statement.GetCriteria();
            if (!(condNode is SqlCriteria))
            {
                throw HRQ.A("CoreException", "The Id must be specified in an update.");
            }

            try
            {
                SqlCriteria ci = (SqlCriteria)condNode;

                string leftName = "";
                string rightName = "";

                if (ci.GetLeft() is SqlGeneralColumn)
                {
                    leftName = ((SqlGeneralColumn)ci.GetLeft()).GetColumnName();
                }

                if (ci.GetRight() is SqlValueExpression)
                {
                    SqlValueExpression value = (SqlValueExpression)ci.GetRight();
                    rightName = value.Evaluate().GetValueAsString();
                }

                if (!dataObject.y(leftName) || (!dataObject.w(leftName).GetIsKey()))
                {
                    throw HRQ.A("CoreException", "The Id must be specified in an update.");
                }

                // The raw table name is written under "table" here. UpdateSingle instead writes
                // m.b(tableName) under HJO.I.
                this.R.Wl("table", statement.GetTableName());
                this.R.Wl(HJO.LL, rightName);

                CCR enumerator = columns.r();
                
                while (enumerator.mD())
                {
                    String colName = (String)enumerator.mU();
                    String dataSourceType = dataObject.Uq(colName, "datasourcedatatype");
                    String referenceName = dataObject.Uq(colName, "referencename");
                    
                    // A column with datasourcedatatype "owner" supplies the owner id when its
                    // referencename is "id", and the owner logical name when it is "logicalname".
                    // If several columns match, the last one read wins.
                    if (RO.sQ(dataSourceType, "owner") && (RO.sQ(referenceName, "id")))
                    {
                        EvdeFen.Sql.SqlColumn sCol = (SqlColumn)columns.A(colName);

                        // The column's own value is used when it can be evaluated. Otherwise the
                        // value expression is evaluated with "" as the default. If neither
                        // applies, the variable keeps its earlier value, which starts as null.
                        if (sCol.IsEvaluatable())
                        {
                            ownerId = sCol.Evaluate().GetValueAsString();
                        }
                        else if (sCol.GetValueExpr() != null)
                        {
                            ownerId = sCol.GetValueExpr().Evaluate().GetValueAsString("");
                        }
                    }
                    else if (RO.sQ(dataSourceType, "owner") && (RO.sQ(referenceName, "logicalname")))
                    {
                        EvdeFen.Sql.SqlColumn sCol = (SqlColumn)columns.A(colName);

                        if (sCol.IsEvaluatable())
                        {
                            ownerLogicalName = sCol.Evaluate().GetValueAsString();
                        }
                        else if (sCol.GetValueExpr() != null)
                        {
                            ownerLogicalName = sCol.GetValueExpr().Evaluate().GetValueAsString("");
                        }
                    }
                }

                // The owner values are written only as a pair. If either one is missing, neither
                // is written, and UF still runs.
                if (!RO.wX(ownerId) && !RO.wX(ownerLogicalName))
                {
                    this.R.Wl(HJO.Le, ownerId);
                    this.R.Wl(HJO.LO, ownerLogicalName);
                }
                
                results.Clear();

                ((Cvw)(object)bnb).UF(command, this.R, (Gy)this);

                for (int i = 0; i < results.f(); i++)
                {
                    CUR tempcur = (CUR)results.w(i);
                    bool tempbo = RO.K(tempcur.M("success"), false);

                    if (tempbo)
                    {
                        bnb.WU("Id", this.R.Cn("Id"));
                    }
                    else
                    {
                        bnb.WU("errorcode", tempcur.M("errorcode"));
                        bnb.WU("errormessage", tempcur.M("errormessage"));
                    }


                    bnb.CX();
                }
            }
            catch (JI hpe)
            {
                throw hpe;
            }
            catch (Exception ex)
            {
                throw new JI("CoreException", CKN.K(ex));
            }
        }
		
        /// <summary>
        /// Updates statecode and statuscode for a single record identified by a key condition. It
        /// uses the same condition checks as UpdateSingle. Unlike the other single-row paths, it
        /// stops at the first failed result by throwing its error message.
        /// </summary>
        private void UpdateState(CJ command, EvdeFen.Sql.SqlUpdateStatement statement, Ix dataObject, CDR columns)
        {
            SqlTable table = statement.GetTable();

            SqlConditionNode condNode = statement.GetCriteria();
            if (!(condNode is SqlCriteria))
            {
                throw HRQ.A("CoreException", "The Id must be specified in an update.");
            }

            try
            {
                SqlCriteria ci = (SqlCriteria)condNode;

                string leftName = "";
                string rightName = "";

                if (ci.GetLeft() is SqlGeneralColumn)
                {
                    leftName = ((SqlGeneralColumn)ci.GetLeft()).GetColumnName();
                }

                if (ci.GetRight() is SqlValueExpression)
                {
                    SqlValueExpression value = (SqlValueExpression)ci.GetRight();
                    rightName = value.Evaluate().GetValueAsString();
                }

                if (!dataObject.y(leftName) || (!dataObject.w(leftName).GetIsKey()))
                {
                    throw HRQ.A("CoreException", "The Id must be specified in an update.");
                }

                this.R.Wl(HJO.LL, rightName);
                this.R.Wl("table", m.b(table.GetValidName()));
                CCR enumerator = columns.r();

                while (enumerator.mD())
                {
                    String colName = (String)enumerator.mU();
                    // Columns are matched by their internal column name. Their values are written
                    // to R under that same internal name, such as "statecode". Values for which
                    // RO.wX is true are not written.
                    String internaColName = dataObject.Uq(colName, "internalcolumnname");                    

                    // For State & Status Code
                    if (RO.sQ(internaColName, "statecode") || RO.sQ(internaColName, "statuscode"))
                    {
                        string val = "";

                        EvdeFen.Sql.SqlColumn sCol = (SqlColumn)columns.A(colName);

                        if (sCol.IsEvaluatable())
                        {
                            val = sCol.Evaluate().GetValueAsString();
                        }
                        else if (sCol.GetValueExpr() != null)
                        {
                            val = sCol.GetValueExpr().Evaluate().GetValueAsString("");
                        }

                        if (!RO.wX(val))
                        {
                            R.Wl(internaColName, val);
                        }
                    }
                }

                results.Clear();
                ((Cvw)(object)bnb).UF(command, this.R, (Gy)this);

                for (int i = 0; i < results.f(); i++)
                {
                    CUR tempcur = (CUR)results.w(i);
                    bool tempbo = RO.K(tempcur.M("success"), false);

                    if (tempbo)
                    {
                        bnb.WU("Id", this.R.Cn("Id"));
                    }
                    else
                    {
                        // The throw ends the loop. Rows already passed to CX for earlier
                        // successful results stay written.
                        throw new JI("CoreException", tempcur.M("errormessage"));
                    }

                    bnb.CX();
                }
            }
            catch (JI hpe)
            {
                throw hpe;
            }
            catch (Exception ex)
            {
                throw new JI("CoreException", CKN.K(ex));
            }
        }
		
        /// <summary>
        /// Execute Multiple updateStatements
        /// </summary>
        private void UpdateBulk(CJ command, EvdeFen.Sql.SqlUpdateStatement statement, EvdeFen.Sql.SqlQueryStatement select, Ix dataObject, CDR columns)
        {
            // Updates every row returned by the SELECT part of the statement. The rows are sent in
            // groups of s() rows, with one UF call per group.
            string tableName = statement.GetTableName();

            if (RO.sQ(tableName, "listmember"))
            {
                throw HRQ.A("ExecutePostExceptions", "The table '{0}' does not support BULK operations.", tableName );
            }
            else if (RO.sQ(tableName, "campaignitem"))
            {
                throw HRQ.A("ExecutePostExceptions", "The table '{0}' does not support BULK operations.", tableName);
            }

            int batchSize = s();
            // b is called with "LastResultInfo" before the rows are read, and with the select
            // table name after all batches.
            b("LastResultInfo");

            CIx[] ds = M(select.GetTableName());
            int len = ds.Length;
            // Ceiling division. For example, 250 rows with a batch size of 100 gives 3 batches,
            // and 200 rows gives 2. Zero rows gives 0 batches and no UF call. A batch size of zero
            // would divide by zero, so s() must return a positive number.
            int batchCount = (len % batchSize == 0) ? len / batchSize : len / batchSize + 1;

            String primaryKey = "";

            // The first SET column that dataObject marks as key becomes primaryKey, so the key
            // column must be among the SET columns. If none is found, primaryKey stays empty.
            CCR ccR = columns.r();
            
            while(ccR.mD())
            {
                String colName = (String)ccR.mU();
                if (dataObject.y(colName) && dataObject.w(colName).GetIsKey())
                {
                    primaryKey = colName;
                    break;
                }
            }

            results.Clear();

            for (int i = 0; i < batchCount; i++)
            {
                if (command is HFO)   // State and Status code
                {
                    // The bounds are inclusive and absolute. With a batch size of 100, batch 2
                    // covers rows 200 to 299, and the prepare methods clip the end to the row
                    // count.
                    PrepareStateBatch(ds, i * batchSize, ((i + 1) * batchSize) - 1, primaryKey, statement, dataObject, columns);
                }
                else
                {
                    this.PrepareBatch(ds, i * batchSize, ((i + 1) * batchSize) - 1, primaryKey, statement, dataObject, columns);
                }

                ((Cvw)(object)bnb).UF(command, this.R, (Gy)this);
            }

            try
            {
                b(select.GetTableName());
            }
            catch (Exception e)
            {
                // Errors from b are wrapped in a JI whose category is the empty string.
                throw new JI("", CKN.K(e)); 
            }

            u(results);
        }

        private void PrepareBatch(CIx[] rows, int start, int end, string primaryKey, SqlUpdateStatement statement, Ix dataObject, CDR columns)
        {
            // When called from UpdateBulk, start is always below the row count, because start is
            // at most (batchCount-1)*batchSize. Only other callers can reach this early return.
            if (rows.Length < start)
            {
                return;
            }

            try
            {
                int count = 0;

                for (int i = start; i <= end && i < rows.Length; i++)
                {
                    CIx ds = rows[i];

                    string updateKey = ds.Cn(primaryKey);

                    string updateFields = HCR.w(ds, dataObject, columns, bnc.g(HJO.L, true));
                    string sName = statement.GetTableName();
                    string tableName = m.b(sName);

                    // Entries are indexed by the absolute row number i, not by the position within
                    // the batch. entitystartindex records the first index used, and entitycount
                    // how many entries follow.
                    this.R.UH(HJO.LL, updateKey, i);
                    this.R.UH(HJO.g, updateFields, i);
                    this.R.UH(HJO.I, tableName, i);

                    count++;
                }

                this.R.Wl("entitycount", "" + count);
                this.R.Wl("entitystartindex", "" + start);
            }
            catch (Exception e)
            {
                throw new JI("CoreException", CKN.K(e));
            }
        }

        private void PrepareStateBatch(CIx[] rows, int start, int end, string primaryKey, SqlUpdateStatement statement, Ix dataObject, CDR columns)
        {
            if (rows.Length < start)
            {
                return;
            }

            // When dataMapping is true, the raw state and status values are converted through
            // HOU.Y using the "Values" metadata of their columns.
            bool dataMapping = bnc.g(HJO.L, true);

            int count = 0;

            for (int i = start; i <= end && i < rows.Length; i++)
            {
                CIx ds = rows[i];

                string updateKey = ds.Cn(primaryKey);
                string tableName = m.b(statement.GetTableName());

                string state = ds.Cn(HJO.OA);
                string id = ds.Cn(HJO.Ox);
                string status = ds.Cn(HJO.OV);

                // Rows for which RO.wX is true on state or status are skipped and not counted,
                // which leaves gaps in the indexes. For example, with start 100 and row 101
                // skipped, entries are written at 100 and 102, and entitycount is 2.
                if(RO.wX(state) || RO.wX(status))             
                {
                    continue; // Performing Nothing
                }
                if (dataMapping)
                {
                    state = HOU.Y(HJO.OA, "State", state, dataObject.Uq(HJO.OA, "Values"), null);
                    status = HOU.Y(HJO.OV, "Status", status, dataObject.Uq(HJO.OV, "Values"), null);
                }

                // Only HJO.g is written for each row. The table, key, state, status and id are
                // combined into the fields text by HCR.M. There is no local try block here, so
                // errors reach L's handler.
                string updateFields = HCR.M(tableName, updateKey, state, status, id);

                this.R.UH(HJO.g, updateFields, i);
                count++;
            }

            this.R.Wl("entitycount", "" + count);
            this.R.Wl("entitystartindex", "" + start);
        }

        /// <summary>
        /// Compares the dot-separated parts as integers, and a missing part counts as 0. For
        /// example, "6" against "6.0" gives 0, and "10.0" against "6.0" gives 1, where a plain
        /// string comparison would give a negative result. If any part is not an integer, the
        /// result of string.CompareTo is returned, whose sign may not match a numeric comparison.
        /// </summary>
        internal static int CompareVersion(string ver, string min)
        {
            string[] a = ver.Split('.');
            string[] b = min.Split('.');
            for (int i = 0; i < a.Length || i < b.Length; i++)
            {
                int x = 0, y = 0;
                if (i < a.Length && !int.TryParse(a[i], out x)) return ver.CompareTo(min);
                if (i < b.Length && !int.TryParse(b[i], out y)) return ver.CompareTo(min);
                if (x != y) return x < y ? -1 : 1;
            }
            return 0;
        }

		/// <summary>
		/// Table called method.
		/// </summary>
		/// <param name="row"></param>
		public void jG(CIx row)
		{
		    // The row is cast through object to CIt, and the CUR returned by s() is appended to
		    // results.
		    CUR br = ((CIt)(object)row).s();
			this.results.Add(br);
		}


		private CJ GetCommandType(HOs operations, Ix dataObject, EvdeFen.Sql.SqlUpdateStatement statement, CDR columnList)
		{
			bool imprtantData = false;
			bool stateCode = false;
            bool isOtherColumnPresent = false;

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
			// Each SET column is classified. A statecode or statuscode internal name marks a state
			// update, and an "owner" datasourcedatatype marks an owner update. With a SELECT, a
			// column accepted by dataObject.PG is stored but does not count as another field.
			// Every other column counts as another field.
			for(int i = 0; i < columns.Size(); i++)
			{
				EvdeFen.Sql.SqlColumn column = columns.Get(i);

                // Any column that dataObject.Pi flags stops the whole update before
                // classification, with the column name in the message.
                if (dataObject.Pi(column.GetColumnName()))
                {
                    throw new JI("CoreException", RO.so("Could not update the read-only column {0}.", column.GetColumnName()));
                }

                string dsDataType = dataObject.Uq(column.GetColumnName(), "datasourcedatatype");
                string internalDataType = dataObject.Uq(column.GetColumnName(), "internalcolumnname");

                if (RO.sQ(internalDataType, "statecode") || RO.sQ(internalDataType, "statuscode"))
                {
                    stateCode = true;
                }
                else if (RO.sQ(dsDataType, "owner"))
                {
                    imprtantData = true;
                }
				else if(statement.GetSelect() != null && dataObject.PG(column.GetColumnName()))
				{
					columnList.h(column.GetColumnName().ToLower(), column); 
					continue;	// Ignorable column
				}
                else
                {
                    isOtherColumnPresent = true;
                }
		    
				columnList.h(column.GetColumnName().ToLower(), column);
			}
			
			// State or owner columns may not be combined with any other field. State and owner
			// columns together pass this check, and stateCode then takes precedence below.
			if(stateCode || imprtantData)
			{
			    if (isOtherColumnPresent)
			    {
			        throw HRQ.A("CoreException", "You cannot include any other fields when updating StateCode and StatusCode." );
			    }
			}
            
            CJ j2;

            // State columns give operations.VY() when there is a SELECT, and a new HCx when there
            // is not. Owner columns always give a new HOI, whether or not there is a SELECT.
            // Otherwise the result is null, and L chooses between the single and bulk paths by
            // whether a SELECT is present.
            if (stateCode)
			{
				if(statement.GetSelect() != null)
				{
                    j2 = operations.VY();   // Bulk operation for Updating StateCode
				}
                else
                {
                    j2 = new HCx();   // Single operation for Updating StateCode
                }
			}
			else if (imprtantData)
			{
                j2 = new HOI();     // Single operation for Updating Owner
			}
            else
            {
                j2 = null;
            }

            return j2;
		}
	}
}
