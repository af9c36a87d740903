/*
 * Runs INSERT and UPSERT statements through service operations. a brackets Execute with HOU.T.Q
 * and HOU.T.t, logs around them and retries once on token expiry. Execute checks the target
 * columns, then sends single-row statements to Insert or Upsert and INSERT-SELECT or UPSERT-SELECT
 * to ExecuteBatch. Every call writes its parameters into R and runs via UF, and UF hands each
 * record to jG, which converts it with s into results. Insert and Upsert check each result for
 * success and write its Id back through bnb, while ExecuteBatch passes all accumulated results to
 * u.
 */
namespace brabetix {
    using System;
    using EvdeFen.Sql;
    
    
    internal class HCP : HOU, CJ, Gy {
        
        /// <summary>
        /// Holds the CUR values produced in jG. Insert and Upsert cast entries back to CUR when
        /// reading them.
        /// </summary>
        internal CPx results;

        public HCP() {
            this.results = new CPx();
        }

        public string T() {
            CDB info = new CDB();
            info.mI("<rsb:info       desc=\'Executes the post method.\'>");
            info.mI("<input name=\'*\' desc=\'Inputs may vary for various operations.\' />");
            info.mI("</rsb:info>");
            string text = info.ToString();
            return text;
        }

        /// <summary>
        /// P is called outside the try, so an exception from it skips the finally block. Only JI
        /// errors are handled: a token-expiry message gets one retry of Execute, and any other JI
        /// is rethrown through HRQ.A.
        /// </summary>
        public void a(CvN input) {
            this.P(input);
            try {
                HOU.T.Q();
                bool noLog = RO.wX(this.bnh);
                if ((noLog == false)) {
                    Ha log = Ha.K(this.bnh);
                    int level = 4;
                    string message = "[Connection: {0}] Acquired read lock";
                    string[] args = new string[1];
                    args[0] = this.R.Cn("connectionid");
                    log.m(level, message, args);
                }
                this.e();
                this.Execute(input, this.bni);
            }
            catch (JI ex) {
                // The retry clears _expiredtime and calls O(true) first. A failure inside that
                // second Execute propagates uncaught.
                bool notExpired = !RO.sQ(ex.r(), "The security context token is expired or is not valid");
                if ((notExpired == false)) {
                    this.bnc.SetConnectionProperty("_expiredtime", "");
                    this.O(true);
                    this.Execute(input, this.bni);
                }
                else {
                    throw HRQ.A("CoreException", RO.fM(ex), new object[0]);
                }
            }
            finally {
                HOU.T.t();
                bool noLog = RO.wX(this.bnh);
                if ((noLog == false)) {
                    Ha log = Ha.K(this.bnh);
                    int level = 4;
                    string message = "[Connection: {0}] Released read lock";
                    string[] args = new string[1];
                    args[0] = this.R.Cn("connectionid");
                    log.m(level, message, args);
                }
            }
        }

        /// <summary>
        /// The record is cast through object to CIt, so any record that is not a CIt throws
        /// InvalidCastException here.
        /// </summary>
        public void jG(CIx record) {
            CUR row = ((CIt)(object)record).s();
            this.results.Add(row);
        }

        /// <summary>
        /// Column metadata comes from UJ.B for the statement's catalog, schema and table name.
        /// GetColumns validates the columns, and t receives them before dispatch.
        /// </summary>
        private void Execute(CvN input, HOs service) {
            try {
                EvdeFen.Sql.SqlStatement statement = this.I.GetStatement();
                EvdeFen.Sql.SqlTable table = statement.GetTable();
                string schema = table.GetSchema();
                string catalog = table.GetCatalog();
                Ix columnInfo = new Ix(UJ.B(this.bnc, catalog, schema, table.GetName()));
                CDR columns = this.GetColumns(columnInfo, statement);
                this.t(columns);
                if (statement is EvdeFen.Sql.SqlUpsertStatement) {
                    string serverVersion = this.R.Cn("serverversion");
                    // Upserts need version 6.0 or higher, with no empty-version exemption, unlike
                    // the INSERT-SELECT check below.
                    if (HCI.CompareVersion(serverVersion, "6.0") < 0) {
                        throw new JI("CoreException", "Upsert queries (UPDATE-SELECT) are not supported in CRM 2011.");
                    }
                    EvdeFen.Sql.SqlUpsertStatement upsert = (EvdeFen.Sql.SqlUpsertStatement)statement;
                    if (upsert.GetSelect() == null) {
                        this.Upsert(service, upsert, columnInfo, columns);
                    }
                    else {
                        this.ExecuteBatch(service, upsert, columnInfo, columns);
                    }
                }
                else {
                    // Every statement that is not an upsert is cast to SqlInsertStatement. Any
                    // other kind fails the cast and leaves as a CoreException through the generic
                    // catch.
                    EvdeFen.Sql.SqlInsertStatement insert = (EvdeFen.Sql.SqlInsertStatement)statement;
                    if (insert.GetSelect() == null) {
                        this.Insert(service, insert, columnInfo, columns);
                    }
                    else {
                        string serverVersion = this.R.Cn("serverversion");
                        bool supported = (RO.wX(serverVersion) || (HCI.CompareVersion(serverVersion, "6.0") >= 0));
                        if ((supported == false)) {
                            throw new JI("CoreException", "Batch INSERT queries (INSERT-SELECT) are not supported in CRM 4.0 and 2011.");
                        }
                        this.ExecuteBatch(service, insert, columnInfo, columns);
                    }
                }
            }
            catch (JI) {
                throw;
            }
            catch (Exception ex) {
                throw new JI("CoreException", CKN.K(ex));
            }
        }

        /// <summary>
        /// endIndex is inclusive and clamped to rows.Length. For example, 250 rows with batch size
        /// 100 give a third batch of start 200 and end 299, which loops over 200..249 and writes
        /// entitycount 50 and entitystartindex 200.
        /// </summary>
        private void SetBatchParameters(CIx[] rows, int startIndex, int endIndex, EvdeFen.Sql.SqlXsertStatement statement, Ix columnInfo, CDR columns) {
            if (rows.Length >= startIndex) {
                try {
                    int count = 0;
                    for (int index = startIndex; (index <= endIndex && index < rows.Length); index = (index + 1)) {
                        CIx row = rows[index];
                        string tableName = m.b(statement.GetTableName());
                        // Values are written with the absolute row index, not an index relative to
                        // the batch.
                        this.R.UH(HJO.I, tableName, index);
                        string attributes = HCR.w(row, columnInfo, columns, this.bng);
                        if ((RO.wX(attributes) == false)) {
                            this.R.UH(HJO.g, attributes, index);
                        }
                        // Key column names come from x and are passed to HCR.E so that key
                        // attributes are built per row.
                        string[] keys = this.x(columnInfo, columns);
                        string keyAttributes = HCR.E(row, columnInfo, columns, keys, this.bng);
                        if ((RO.wX(keyAttributes) == false)) {
                            this.R.UH(HJO.Lg, keyAttributes, index);
                        }
                        count = (count + 1);
                    }
                    // Overwrites the count and start index left by the previous batch.
                    this.R.Wl("entitycount", count.ToString());
                    this.R.Wl("entitystartindex", startIndex.ToString());
                }
                catch (Exception ex) {
                    throw new JI("CoreException", CKN.K(ex));
                }
            }
        }

        /// <summary>
        /// Builds attributes and key attributes with a null row, whereas the batch path passes each
        /// fetched row.
        /// </summary>
        private void Upsert(HOs service, EvdeFen.Sql.SqlUpsertStatement statement, Ix columnInfo, CDR columns) {
            string tableName = m.b(statement.GetTableName());
            if (RO.wX(tableName)) {
                throw HRQ.A("CoreException", "The table name was not specified.", new object[0]);
            }
            CJ operation = service.VC();
            try {
                string attributes = HCR.w((CIx)null, columnInfo, columns, this.bng);
                string keyValue = this.GetKeyValue(columnInfo, columns);
                this.R.Wl("entitycount", "1");
                this.R.Wl("entityStartIndex", "0");
                this.R.Wl(HJO.I, tableName);
                // HJO.m is set only when GetKeyValue found a literal, non-NULL key value.
                if ((RO.wX(keyValue) == false)) {
                    this.R.Wl(HJO.m, keyValue);
                }
                string[] keys = this.x(columnInfo, columns);
                string keyAttributes = HCR.E(null, columnInfo, columns, keys, this.bng);
                if ((RO.wX(keyAttributes) == false)) {
                    this.R.Wl(HJO.Lg, keyAttributes);
                }
                this.R.Wl(HJO.g, attributes);
            }
            catch (Exception ex) {
                throw new JI("CoreException", CKN.K(ex));
            }
            this.results.Clear();
            ((Cvw)(this.bnb)).UF(operation, this.R, this);
            // The first unsuccessful row throws its errormessage. Earlier rows have already had
            // their Id written and CX called.
            for (int index = 0; (index < this.results.f()); index = (index + 1)) {
                CUR row = ((CUR)(this.results.w(index)));
                bool success = RO.K(row.M("success"), false);
                if ((success == false)) {
                    throw new JI("CoreException", row.M("errormessage"));
                }
                this.bnb.WU("Id", row.M("Id"));
                this.bnb.CX();
            }
        }

        /// <summary>
        /// HJO.I is set before the branch, so the listmember, campaignitem and default operations
        /// all carry the m.b table name. The comparisons use the raw table name.
        /// </summary>
        private void Insert(HOs service, EvdeFen.Sql.SqlInsertStatement statement, Ix columnInfo, CDR columns) {
            string table = statement.GetTableName();
            if (RO.wX(table)) {
                throw HRQ.A("CoreException", "The table name was not specified.", new object[0]);
            }
            CJ operation = service.mz();
            string tableName = m.b(table);
            this.R.Wl(HJO.I, tableName);
            try {
                if (RO.sQ(table, "listmember")) {
                    operation = service.VU();
                    this.SetListMemberParameters(statement, this.R);
                }
                else if (RO.sQ(table, "campaignitem")) {
                    operation = service.VD();
                    this.SetCampaignItemParameters(statement, this.R);
                }
                else {
                    // The default path takes its last HCR.w argument from bnc.g(HJO.L, true)
                    // rather than bng, which Upsert and the batch path use.
                    string attributes = HCR.w((CIx)null, columnInfo, columns, this.bnc.g(HJO.L, true));
                    this.R.Wl(HJO.g, attributes);
                }
            }
            catch (JI) {
                throw;
            }
            catch (Exception ex) {
                throw new JI("CoreException", CKN.K(ex));
            }
            this.results.Clear();
            ((Cvw)(this.bnb)).UF(operation, this.R, this);
            for (int index = 0; (index < this.results.f()); index = (index + 1)) {
                CUR row = ((CUR)(this.results.w(index)));
                bool success = RO.K(row.M("success"), false);
                if ((success == false)) {
                    throw new JI("CoreException", row.M("errormessage"));
                }
                this.bnb.WU("Id", row.M("Id"));
                this.bnb.CX();
            }
        }

        /// <summary>
        /// listmember and campaignitem are refused before any operation is chosen. Vm serves
        /// upserts and VT serves inserts.
        /// </summary>
        private void ExecuteBatch(HOs service, EvdeFen.Sql.SqlXsertStatement statement, Ix columnInfo, CDR columns) {
            string tableName = statement.GetTableName();
            if (RO.sQ(tableName, "listmember") || RO.sQ(tableName, "campaignitem")) {
                string code = "ExecutePostExceptions";
                string format = "The table \'{0}\' does not support BULK operations.";
                object[] args = new object[1];
                args[0] = tableName;
                throw HRQ.A(code, format, args);
            }
            CJ operation = null;
            if (statement is EvdeFen.Sql.SqlUpsertStatement) {
                operation = service.Vm();
            }
            else if (statement is EvdeFen.Sql.SqlInsertStatement) {
                operation = service.VT();
            }
            // Reached when the statement is neither an upsert nor an insert, or when Vm or VT
            // returned null.
            if (operation == null) {
                throw HRQ.A("CoreException", "Batch INSERT queries (INSERT-SELECT) aren\'t supported in CRM 4.0 and 2011.", new object[0]);
            }
            int batchSize = this.s();
            this.b("LastResultInfo");
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statement.GetSelect();
            // Source rows come from M for the SELECT's table, after b is called with
            // "LastResultInfo".
            CIx[] rows = this.M(select.GetTableName());
            int rowCount = rows.Length;
            // Ceiling division: 250 rows at 100 gives 3 batches, and 200 rows gives 2. With 0 rows
            // no UF call happens, but results is still cleared and handed to u.
            int batchCount = ((rowCount % batchSize) != 0) ? ((rowCount / batchSize) + 1) : (rowCount / batchSize);
            // Cleared once, so results accumulate across every batch before u receives them.
            this.results.Clear();
            for (int batch = 0; (batch < batchCount); batch = (batch + 1)) {
                this.SetBatchParameters(rows, (batch * batchSize), (((batch + 1) * batchSize) - 1), statement, columnInfo, columns);
                ((Cvw)(this.bnb)).UF(operation, this.R, this);
            }
            try {
                this.b(select.GetTableName());
            }
            catch (Exception ex) {
                // Wrapped as a JI with an empty code, unlike the other wrappers, which use
                // CoreException.
                throw new JI("", CKN.K(ex));
            }
            this.u(this.results);
        }

        /// <summary>
        /// Each column's internal name is resolved through the table metadata. Values for
        /// entityid_id and listid_id come from EvaluateValue when evaluatable, otherwise from the
        /// evaluated value expression. A later column with the same name overrides an earlier one.
        /// </summary>
        private void SetListMemberParameters(EvdeFen.Sql.SqlXsertStatement statement, CIx parameters) {
            try {
                EvdeFen.Sql.SqlTable table = statement.GetTable();
                string schema = table.GetSchema();
                string catalog = table.GetCatalog();
                Ix columnInfo = new Ix(UJ.B(this.bnc, catalog, schema, table.GetName()));
                string listId = "";
                string entityId = "";
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
                for (int index = 0; (index < columns.Size()); index = (index + 1)) {
                    EvdeFen.Sql.SqlColumn column = columns.Get(index);
                    string internalName = columnInfo.Uq(column.GetColumnName(), "internalcolumnname");
                    if (RO.sQ(internalName, "entityid_id")) {
                        if (column.IsEvaluatable()) {
                            entityId = column.EvaluateValue().GetValueAsString("");
                        }
                        else if (column.GetValueExpr() != null) {
                            entityId = column.GetValueExpr().Evaluate().GetValueAsString("");
                        }
                    }
                    else if (RO.sQ(internalName, "listid_id")) {
                        if (column.IsEvaluatable()) {
                            listId = column.EvaluateValue().GetValueAsString("");
                        }
                        else if (column.GetValueExpr() != null) {
                            listId = column.GetValueExpr().Evaluate().GetValueAsString("");
                        }
                    }
                }
                // Both ids are required. Any exception in this method, including these, leaves as
                // a JI with code CoreException.
                if (RO.wX(listId)) {
                    throw HRQ.A("AddMemberListException", "The ListId_Id is null or empty", new object[0]);
                }
                if (RO.wX(entityId)) {
                    throw HRQ.A("AddMemberListExceptionn", "The EntityId is null or empty.", new object[0]);
                }
                parameters.Wl(HJO.Wd, listId);
                parameters.Wl(HJO.m, entityId);
            }
            catch (Exception ex) {
                throw new JI("CoreException", CKN.K(ex));
            }
        }

        /// <summary>
        /// Values come from column.Evaluate when evaluatable, not EvaluateValue as in
        /// SetListMemberParameters. entityid and campaignid_id are required, while entitytype may
        /// stay empty and is still written.
        /// </summary>
        private void SetCampaignItemParameters(EvdeFen.Sql.SqlXsertStatement statement, CIx parameters) {
            try {
                EvdeFen.Sql.SqlTable table = statement.GetTable();
                string schema = table.GetSchema();
                string catalog = table.GetCatalog();
                Ix columnInfo = new Ix(UJ.B(this.bnc, catalog, schema, table.GetName()));
                string entityId = "";
                string entityType = "";
                string campaignId = "";
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
                for (int index = 0; (index < columns.Size()); index = (index + 1)) {
                    EvdeFen.Sql.SqlColumn column = columns.Get(index);
                    string internalName = columnInfo.Uq(column.GetColumnName(), "internalcolumnname");
                    string value = "";
                    if (column.IsEvaluatable()) {
                        value = column.Evaluate().GetValueAsString("");
                    }
                    else if (column.GetValueExpr() != null) {
                        value = column.GetValueExpr().Evaluate().GetValueAsString("");
                    }
                    if (RO.sQ(internalName, "entityid")) {
                        entityId = value;
                    }
                    else if (RO.sQ(internalName, "campaignid_id")) {
                        campaignId = value;
                    }
                    else if (RO.sQ(internalName, "entitytype")) {
                        entityType = value;
                    }
                }
                if (RO.wX(entityId)) {
                    throw HRQ.A("AddCampaignItem", "The EntityId is null or empty.", new object[0]);
                }
                if (RO.wX(campaignId)) {
                    throw HRQ.A("AddCampaignItem", "The CampaignId_Id is null or empty.", new object[0]);
                }
                parameters.Wl(HJO.m, entityId);
                parameters.Wl(HJO.Q, entityType);
                parameters.Wl(HJO.h, campaignId);
            }
            catch (Exception ex) {
                throw new JI("CoreException", CKN.K(ex));
            }
        }

        /// <summary>
        /// Rejects a column when Pi is true for it and its MappingAttribute is empty. It also
        /// rejects statecode or statescode. Accepted columns are keyed by their lower-cased name.
        /// </summary>
        private CDR GetColumns(Ix columnInfo, EvdeFen.Sql.SqlStatement statement) {
            CDR result = new CDR();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            for (int index = 0; (index < columns.Size()); index = (index + 1)) {
                EvdeFen.Sql.SqlColumn column = columns.Get(index);
                if (columnInfo.Pi(column.GetColumnName()) && RO.wX(columnInfo.Uq(column.GetColumnName(), "MappingAttribute"))) {
                    string code = "CoreException";
                    string format = "Could not update the read-only column {0}.";
                    string[] args = new string[1];
                    args[0] = column.GetColumnName();
                    throw new JI(code, RO.so(format, args));
                }
                string internalName = columnInfo.Uq(column.GetColumnName(), "internalcolumnname");
                if (RO.sQ(internalName, "statescode") || RO.sQ(internalName, "statecode")) {
                    throw new JI("CoreException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.");
                }
                result.h(column.GetColumnName().ToLower(), column);
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the first column whose metadata marks IsKey true and whose
        /// expression is a SqlValueExpression with a non-NULL value. Otherwise it returns an empty
        /// string.
        /// </summary>
        private string GetKeyValue(Ix columnInfo, CDR columns) {
            string keyValue = "";
            CDC enumerator = columns.h();
            while (enumerator.mD()) {
                EvdeFen.Sql.SqlColumn column = ((EvdeFen.Sql.SqlColumn)(enumerator.mU()));
                EvdeFen.Sql.ColumnInfo info = columnInfo.w(column.GetColumnName());
                if (RO.K(info.GetExtraInfo("IsKey"), false)) {
                    EvdeFen.Sql.SqlExpression expression = column.GetValueExpr();
                    if (expression != null && expression is EvdeFen.Sql.SqlValueExpression) {
                        EvdeFen.Sql.SqlValue value = expression.Evaluate();
                        if (value.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
                            keyValue = value.GetValueAsString("");
                            break;
                        }
                    }
                }
            }
            return keyValue;
        }
    }
}
