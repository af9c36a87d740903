/*
 * Registers operation names against handler classes that turn SQL statements and inputs into HBase
 * REST requests, and supplies the URL, scanner and schema helpers those handlers share. Each
 * handler's t method first calls d(context), then fills inputs in X (tablename, rowkey, operation,
 * JSON path/value pairs, scanner filter) and hands them, with a request object, to O.rK or O.pl.
 * ModifyOperation covers INSERT, UPDATE and DELETE, can read its source rows from a select's
 * table, and records the affected row keys in LastResultInfo. SelectOperation keeps paging state
 * across calls through a "url|index" token in rows@next.
 */
namespace rho170n
{
    using System;
    using EvdeFen.ApacheHBase;
    using EvdeFen.ApacheHBase.Schema.Resolution.Resolvers;

    /// <summary>
    /// Writes Success as true only after the O.pl call with a GIk request returns; if that call
    /// throws, the exception propagates and neither output line is reached.
    /// </summary>
    internal class TestConnectionOperation : GaJ, Ik
    {
        public string j()
        {
            return "<rsb:info desc='Tests the connection by listing the tables.'><output name='Success' /></rsb:info>";
        }

        public void t(IqM context)
        {
            d(context);
            O.pl(new GIk(), X);
            O.lz("Success", "true");
            O.Hc();
        }
    }

    internal class OperationRegistry
    {

        /// <summary>
        /// Field initializers run before the static constructor body, so this instance and
        /// OptionBuilder already exist when the registrations and option settings run.
        /// </summary>
        public static IIH<string, System.Type> OperationTypes = new IIH<string, System.Type>();
        public static IIH<string, System.Type> AdditionalTypes = null;
        public static EvdeFen.Sql.DbOptionBuilder OptionBuilder = new EvdeFen.Sql.DbOptionBuilder();

        /// <summary>
        /// Builds a chain in which each object wraps the one before it: Tc with no inner object at
        /// the bottom, then Tu, with vs outermost. Only EnhancedQuery inserts IGc between Tu and
        /// vs, so every other option value gets the three-layer chain.
        /// </summary>
        public static EvdeFen.Sql.IDataAccess CreateDataAccess(EvdeFen.Sql.DataAccessOptions options)
        {
            EvdeFen.Sql.IDataAccess helper;

            if( options == EvdeFen.Sql.DataAccessOptions.EnhancedQuery )
            {
                helper = new Tc( null );
                helper = new Tu( helper );
                helper = new IGc( helper );
                helper = new vs( helper );
            }
            else
            {
                helper = new Tc( null );
                helper = new Tu( helper );
                helper = new vs( helper );
            }

            return helper;
        }
        /// <summary>
        /// Runs once before the class is first used. It registers eight operation names against
        /// their handler types, then sets the SQL engine options: flexible schema, full schema in
        /// results, the HBase query evaluation, default normalizations, expansion of * columns and
        /// bulk mode support.
        /// </summary>
        static OperationRegistry()
        {
            // Keys share one dotted prefix, and the last segment names the operation.
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.SYSTABLES", typeof(SysTablesOperation));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.SYSTABLECOLUMNS", typeof(SysTableColumnsOperation));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.SELECT", typeof(SelectOperation));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.DELETE", typeof(EvdeFen.ApacheHBase.System.ApacheHBaseDelete));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.MODIFY", typeof(ModifyOperation));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.DELETETABLE", typeof(EvdeFen.ApacheHBase.System.ApacheHBase_Schema_Tables_Delete));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.MODIFYTABLE", typeof(ModifyTableOperation));
            OperationTypes.b("MELMETRO.APACHEHBASEADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));

            AdditionalTypes = null;

            OptionBuilder.Config( EvdeFen.Sql.DbOptions.FlexibleSchema, true );
            OptionBuilder.Config( EvdeFen.Sql.DbOptions.ResultsIncludeSchema, "FullSchema" );
            OptionBuilder.Config( EvdeFen.Sql.DbOptions.QueryEvaluation, new ApacheHBaseQueryEvaluation() );
            OptionBuilder.Config( EvdeFen.Sql.DbOptions.NormalizationOptions, EvdeFen.Sql.NormalizationOption.DEFAULT_NORMALIZATIONS );
            OptionBuilder.Config( EvdeFen.Sql.DbOptions.ExpandAsteriskColumn, true );
            OptionBuilder.Config( EvdeFen.Sql.DbOptions.IsBulkModeSupport, true );
        }
    }

    /// <summary>
    /// Returns column metadata for one table by running a schema-only scan over a bounded number of
    /// rows.
    /// </summary>
    internal class SysTableColumnsOperation : GaJ, Ik, Pb
    {
        public new string j()
        {

            IlX info = new IlX();
            info.xc("<rsb:info                     " +
                "desc='Lists tables available for the dataset in the specified project.'>");
            info.xc("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.xc("<output name='id'             desc='Id of the returned entity.' />");
            info.xc("<output name='*'              desc='Entities may be returned with many values.' />");
            info.xc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public new void t(IqM context)
        {
            base.d(context);

            // TableName is required; an empty value fails before any table is listed.
            if (RG.xW(X.Hf("TableName")))
            {
                throw new kv("SysTableColumns", "TableName is required to retrieve columns.");
            }

            string tableName = X.Hf("TableName").ToLower();
            Isu[] tables = O.pl(new GIk(), X);

            // Matching lowercases both sides, and the first match replaces the input with the
            // table's own spelling, so 'orders' becomes 'Orders'. With no match, the caller's
            // spelling is kept and passed on.
            for (int i = 0; i < tables.Length; i++)
            {
                if (tables[i].Hf("name").ToLower().Equals(tableName))
                {
                    X.pG("TableName", tables[i].Hf("name"));
                    break;
                }
            }

            // RowScanDepth sets the size of the page filter, and 100 is passed to RG.P as the
            // fallback alongside that input.
            int depth = RG.P(X.Hf("RowScanDepth"), 100);
            ApacheHBaseSearchPage filter = new ApacheHBaseSearchPage(depth);
            X.pG("ScannerFilter", filter.ToJSONString());
            // The page filter goes in as JSON under ScannerFilter and SchemaOnly is set to TRUE
            // before the GII request runs, with this object passed along.
            X.pG("SchemaOnly", "TRUE");
            O.rK(new GII(), X, this);
        }

        public void lD(Isu row)
        {
            O.Hc();
        }
    }

    /// <summary>
    /// Translates INSERT, UPDATE and DELETE statements into row requests. Values come either
    /// straight from the statement or from rows read out of a select's table. Every value ends up
    /// as JSON path/value inputs or as a single rowkey input.
    /// </summary>
    internal class ModifyOperation : GaJ, Ik, Pb
    {
        /// <summary>
        /// Filled only when the statement carries a select. It holds the row key of each source row
        /// and, when not empty, is written to LastResultInfo after the requests run.
        /// </summary>
        protected internal Ivc<string> processedRowKeys = null;
        public new string j()
        {
            IlX info = new IlX();
            info.xc("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
            info.xc("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.xc("<output name='Success'        desc='Used to determine if the deletion was successful.' />");
            info.xc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public new void t(IqM context)
        {
            base.d(context);

            EvdeFen.Sql.SqlStatement stmt = V.GetStatement();
            EvdeFen.Sql.SqlTable push;
            push = stmt.GetTable();

            EvdeFen.Sql.ColumnInfo[] cols = null;

            // Column lookup failures are tolerated only for join queries; for any other statement
            // they abort with a kw carrying the IXM.J text.
            try {
                cols = this.q.GetColumns(push.GetCatalog(), push.GetSchema(), push.GetName());
            }
            catch (System.Exception e) {
                if (!stmt.IsJoinQuery())
                    throw new kw(IXM.J(e));
            }
            // The statement's table name becomes the tablename input used by all three branches.
            this.X.pD("tablename", stmt.GetTableName());

            if (V.GetStatementType() == EvdeFen.Sql.StatementType.INSERT)
            {
                this.X.pG("operation", "INSERT");
                // rowkey gets a fixed placeholder here; the actual keys are written per row as
                // Row[n]/key JSON inputs by AppendRowColumns.
                this.X.pG("rowkey", "fake-row-key");
                EvdeFen.Sql.SqlQueryStatement sel = null;
                // INSERT ... SELECT and UPSERT ... SELECT share this path; the select, if any, is
                // taken from whichever of the two statements is present.
                if (V.GetInsert() != null)
                    sel = V.GetInsert().GetSelect();
                else
                    sel = V.GetUpsert().GetSelect();
                if (sel != null)
                {
                    try
                    {
                        processedRowKeys = new Ivc<string>();
                        // Rows are read through q.E() by the select's table name. Each source row
                        // r becomes JSON row r, and every field in it is added as a string-valued
                        // column.
                        Isu[] rows = this.q.E().d(sel.GetTableName());
                        for (int r = 0; r < rows.Length; r++)
                        {
                            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cc = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                            string[] rowkeys = rows[r].HV();
                            for (int x = 0; x < rowkeys.Length; x++)
                            {
                                string rowkey = rowkeys[x];
                                EvdeFen.Sql.SqlColumn col = new EvdeFen.Sql.SqlGeneralColumn(rowkey
                                    , new EvdeFen.Sql.SqlValueExpression(rowkey
                                    , new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING
                                    , rows[r].Hf(rowkey))));
                                cc.Add(col);

                                // The row-key field of source row r is kept in processedRowKeys
                                // under index r, so the stored keys follow source order.
                                if (Ild.A(rowkey, HBaseRestCore.RowKeyName))
                                {
                                    if (processedRowKeys.P() == r)
                                    {
                                        processedRowKeys.Add(rows[r].Hf(rowkey));
                                    }
                                    else
                                    {
                                        processedRowKeys[r] = rows[r].Hf(rowkey);
                                    }
                                }

                            }

                            // Passing r as rowIndex places this row's cells under Row[r], and true
                            // makes each row key be checked against the table first.
                            this.AppendRowColumns(X, cc, true, r);
                        }

                        this.q.E().C(sel.GetTableName());
                    }
                    catch (System.Exception e)
                    {
                        // Any failure in the loop, including the kv errors raised by
                        // AppendRowColumns, is rethrown as a new kv with an empty source and the
                        // original message.
                        throw new kv("", e.Message);
                    }

                }
                else
                {
                    // For a plain INSERT ... VALUES, the listed columns go to Row[0] unless a
                    // column name carries the # row suffix.
                    this.AppendColumns(this.X, V.GetInsert().GetColumns(), true);
                }

                // One GIG request carries every row built above; processed keys are stored only
                // after it returns.
                O.rK(new GIG(), this.X, this);
                if (processedRowKeys != null && processedRowKeys.P() > 0)
                {
                    StoreLastResultInfo(processedRowKeys);
                }
            }
            else if (V.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
            {
                this.X.pG("operation", "UPDATE");
                this.X.pG("rowkey", "fake-row-key");
                // UPDATE with a select mirrors the INSERT path, but the check in AppendRowColumns
                // then requires that each row already exists instead of forbidding it.
                if (V.GetUpdate().GetSelect() != null)
                {
                    try
                    {
                        processedRowKeys = new Ivc<string>();
                        Isu[] rows = this.q.E().d(V.GetUpdate().GetSelect().GetTableName());
                        for (int r = 0; r < rows.Length; r++)
                        {
                            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cc = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                            string[] rowkeys = rows[r].HV();
                            for (int x = 0; x < rowkeys.Length; x++)
                            {
                                string rowkey = rowkeys[x];
                                EvdeFen.Sql.SqlColumn col = new EvdeFen.Sql.SqlGeneralColumn(rowkey
                                    , new EvdeFen.Sql.SqlValueExpression(rowkey
                                    , new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING
                                    , rows[r].Hf(rowkey))));
                                cc.Add(col);

                                if (Ild.A(rowkey, HBaseRestCore.RowKeyName))
                                {
                                    if (processedRowKeys.P() == r)
                                    {
                                        processedRowKeys.Add(rows[r].Hf(rowkey));
                                    }
                                    else
                                    {
                                        processedRowKeys[r] = rows[r].Hf(rowkey);
                                    }
                                }

                            }

                            this.AppendRowColumns(X, cc, true, r);
                        }

                        this.q.E().C(V.GetUpdate().GetSelect().GetTableName());
                    }
                    catch (System.Exception e)
                    {
                        throw new kv("", e.Message);
                    }
                }
                else
                {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = V.GetUpdate().GetColumns();

                    // Without a select, the target keys come from the statement's criteria through
                    // AttributesUsed, and at least one key is required.
                    string[] tempRowKey = base.J.AttributesUsed(V.GetUpdate(), bqb);
                    if (tempRowKey == null || tempRowKey.Length == 0)
                    {
                        throw new kv("ApacheHBaseADOModify",
                            "A " + HBaseRestCore.RowKeyName + " must be specified to update a record.");
                    }

                    // Each key is appended as an extra RowKey column so that AppendRowColumns
                    // emits it as a Row key entry.
                    foreach (string x in tempRowKey)
                    {
                        columns.Add(new EvdeFen.Sql.SqlGeneralColumn(HBaseRestCore.RowKeyName
                            , new EvdeFen.Sql.SqlValueExpression(HBaseRestCore.RowKeyName
                            , new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, x))));
                    }

                    this.AppendColumns(this.X, columns, true);
                }

                O.rK(new GIG(), this.X, this);
                if (processedRowKeys != null && processedRowKeys.P() > 0)
                {
                    StoreLastResultInfo(processedRowKeys);
                }
            }
            else if (V.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
            {
                this.X.pG("operation", "DELETE");
                // DELETE with a select sends one GIG request per source row, each with that row's
                // key as the rowkey input.
                if (V.GetDelete().GetSelect() != null)
                {
                    try
                    {
                        processedRowKeys = new Ivc<string>();
                        Isu[] rows = this.q.E().d(V.GetDelete().GetSelect().GetTableName());
                        for (int r = 0; r < rows.Length; r++)
                        {
                            string tempRowKey = "";
                            string[] rowkeys = rows[r].HV();
                            for (int x = 0; x < rowkeys.Length; x++)
                            {
                                string rowkey = rowkeys[x];

                                // Once tempRowKey holds a value, a second row-key field in the
                                // same source row aborts with the one-row message.
                                if (Ild.A(rowkey, HBaseRestCore.RowKeyName))
                                {
                                    if (!RG.xW(tempRowKey))
                                    {
                                        throw new kv("ApacheHBaseADOModify", "Only one row can be deleted at a time.");
                                    }
                                    tempRowKey = rows[r].Hf(rowkey);
                                    processedRowKeys.Add(tempRowKey);
                                }
                            }

                            // A source row without a row-key field stops the delete; by then, the
                            // requests for earlier rows have already run.
                            if (RG.xW(tempRowKey))
                            {
                                throw new kv("ApacheHBaseADOModify",
                                    "A " + HBaseRestCore.RowKeyName + " must be specified to delete a record.");
                            }

                            this.X.pG("rowkey", tempRowKey);

                            O.rK(new GIG(), this.X, this);

                        }

                        this.q.E().C(V.GetDelete().GetSelect().GetTableName());

                        // Keys are stored only when every row got through, since any exception
                        // skips this step.
                        if (processedRowKeys != null && processedRowKeys.P() > 0)
                        {
                            StoreLastResultInfo(processedRowKeys);
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new kv("", e.Message);
                    }
                }
                else
                {
                    // Without a select, the criteria must name exactly one key; zero keys or more
                    // than one key are rejected before any request is sent.
                    string[] rowkeys = base.J.AttributesUsed(V.GetDelete(), bqb);
                    if (rowkeys == null || rowkeys.Length == 0)
                    {
                        throw new kv("ApacheHBaseADOModify",
                            "A " + HBaseRestCore.RowKeyName + " must be specified to delete a record.");
                    }
                    if (rowkeys.Length > 1)
                    {
                        throw new kv("ApacheHBaseADOModify",
                            "Only one row can be deleted at a time.");
                    }

                    this.X.pG("rowkey", rowkeys[0]);

                    O.rK(new GIG(), this.X, this);
                }
            }
        }

        public void lD(Isu row)
        {
            O.Hc();
        }
        /// <summary>
        /// Single-row form of AppendRowColumns: columns without a # suffix land in Row[0].
        /// </summary>
        private void AppendColumns(Isu request, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns,
            bool checkExisting)
        {
            AppendRowColumns(request, columns, checkExisting, 0);
        }
        /// <summary>
        /// Turns columns into JSON path/value inputs on request. A row-key column becomes
        /// /json/Row[n]/key, and every other column adds a Row[n]/Cell[k]/column pair and a
        /// Row[n]/Cell[k]/$ pair. n is rowIndex unless the name has a # suffix, and k counts cells
        /// within that row from 0. Each call must include a row-key column or it throws.
        /// </summary>
        private void AppendRowColumns(Isu request, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns,
            bool checkExisting, int rowIndex)
        {
            // Keyed by JSON row number; holds the index of the last cell written in that row.
            IIH<int, int> rowCellCounts = new IIH<int, int>();
            bool seenRowKey = false;

            // When __httptestfile is set, columns are reordered to follow the names returned by
            // RG.TW, taking the first column that matches each name.
            if (!RG.xW(this.X.Hf("__httptestfile")))
            {
                string[] ocols = new string[columns.Size()];
                for (int i = 0; i < columns.Size(); i++)
                {
                    ocols[i] = columns.Get(i).GetColumnName();
                }

                ocols = RG.TW(ocols);

                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> t2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();

                foreach (string ocl in ocols)
                {

                    foreach (EvdeFen.Sql.SqlColumn co in columns)
                    {
                        if (co.GetColumnName().Equals(ocl))
                        {
                            t2.Add(co);
                            break;
                        }
                    }
                }

                columns = t2;
            }

            for (int i = 0; i < columns.Size(); i++)
            {
                EvdeFen.Sql.SqlColumn scol = columns.Get(i);
                string colName = scol.GetColumnName();
                int rowNum = rowIndex;

                // The # suffix picks the row: RG.P gets the text after '#' with 0 as fallback, and
                // the result is lowered by one. With '2' read as 2, 'Name#2' writes column 'Name'
                // into Row[1], and 'Name#1' writes into Row[0].
                int hashLoc = colName.IndexOf("#");
                if (hashLoc >= 0)
                {
                    rowNum = RG.P(colName.Substring(hashLoc + 1), 0);
                    rowNum--;
                    colName = colName.Substring(0, hashLoc);
                }

                string val = null;
                try
                {
                    // Values are evaluated to strings here; an evaluation error becomes a kv with
                    // the IXM.J text.
                    val = scol.EvaluateValue().GetValueAsString(null);
                }
                catch (System.Exception e)
                {
                    throw new kv("", IXM.J(e));
                }

                if (Ild.A(colName, HBaseRestCore.RowKeyName))
                {
                    // The existence probe fills a fresh O.HN() object from request through RG.a,
                    // sets row_key to the value and pushschema to FALSE, and runs a GII request on
                    // that object instead of on request.
                    if (checkExisting)
                    {
                        // check whether the row exists first
                        Isu rq = O.HN();
                        RG.a(request, rq, true);
                        rq.pG("row_key", val);
                        rq.pG("pushschema", "FALSE");
                        Isu[] rs = null;
                        try
                        {
                            rs = O.pl(new GII(), rq);
                        }
                        catch (System.Exception e)
                        {
                            // For UPDATE, a failure whose message contains '404 Not Found' aborts
                            // with 'does not exist'. Every other failure is swallowed and leaves
                            // rs null.
                            if (V.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE
                                && e.Message.Contains("404 Not Found"))
                            {
                                throw new kv("ApacheHBaseModify",
                                "The row [" + val + "] does not exist.");
                            }
                        }
                        // For INSERT, exactly one returned row means the key is taken. Zero rows,
                        // several rows or a swallowed failure let the insert go on.
                        if (V.GetStatementType() == EvdeFen.Sql.StatementType.INSERT
                            && rs != null && rs.Length == 1)
                        {
                            throw new kv("ApacheHBaseModify",
                                "The row [" + val + "] already exists.");
                        }
                    }
                    // The key takes no cell slot, so the other columns of that row still start at
                    // Cell[0].
                    request.pD("JSONRequestPath", "/json/Row[" + rowNum + "]/key");
                    request.pD("JSONRequestValue", RG.TC(val));
                    seenRowKey = true;
                    continue;
                }

                // The first cell of a row gets index 0 and later cells count up. For Row[0] with
                // columns A and B, A is written at Cell[0] and B at Cell[1].
                if (rowCellCounts.ContainsKey(rowNum))
                {
                    rowCellCounts.b(rowNum, rowCellCounts.R(rowNum) + 1);
                }
                else
                {
                    rowCellCounts.b(rowNum, 0);
                }

                request.pD("JSONRequestPath", "/json/Row[" + rowNum + "]/Cell["
                    + rowCellCounts.R(rowNum) + "]/column");
                request.pD("JSONRequestValue", RG.TC(colName));

                request.pD("JSONRequestPath", "/json/Row[" + rowNum + "]/Cell["
                    + rowCellCounts.R(rowNum) + "]/$");
                request.pD("JSONRequestValue", RG.TC(val));
            }

            // Checked only after all columns are processed, so by the time a missing key fails,
            // the other values have already been added to request.
            if (!seenRowKey)
            {
                throw new kv("ApacheHBaseModify",
                    "A RowKey must be specified when inserting or modifying a row.");
            }

            for (int i = 0; i < rowCellCounts.s(); i++)
            {
                if (!rowCellCounts.ContainsKey(i) && rowIndex > 0
                    && !rowCellCounts.ContainsKey(rowIndex))
                {
                    throw new kv("ApacheHBaseModify",
                        "The columns using the # syntax are incorrectly sequenced."
                        + " They must start with 1 and increment sequentially.");
                }
            } // for i

        } // ModifyOperation::AppendRowColumns

        /// <summary>
        /// Writes the affected keys to LastResultInfo. q.E().C is called with that name, g receives
        /// a one-column definition for RowKey, and F is called once per key with a record holding
        /// it under RowKeyName. Any failure surfaces as a kv with an empty source and the original
        /// message.
        /// </summary>
        private void StoreLastResultInfo(Ivc<string> rowKeys) {
            try
            {
                EvdeFen.Sql.ColumnInfo[] ci1 = new EvdeFen.Sql.ColumnInfo[1];
                ci1[0] = new EvdeFen.Sql.ColumnInfo(HBaseRestCore.RowKeyName, 16, 255);
                q.E().C("LastResultInfo");
                q.E().g(ci1);
                foreach (string rowKey in rowKeys)
                {
                    Isu r1 = O.HN();
                    r1.pG(HBaseRestCore.RowKeyName, rowKey);
                    q.E().F("LastResultInfo", r1);
                }
            }
            catch (System.Exception e) {
                throw new kv("", e.Message);
            }
        }
        public ModifyOperation() { }
    }

    /// <summary>
    /// Sends a table-schema request: rowkey is fixed to 'schema', and the JSON inputs name the
    /// table and, when given, its column families.
    /// </summary>
    internal class ModifyTableOperation : GaJ, Ik, Pb
    {
        public new string j()
        {

            IlX info = new IlX();
            info.xc("<rsb:info                     " +
                "desc='Lists tables available for the dataset in the specified project.'>");
            info.xc("<input name='TableName'       desc='The name of the table to perform a deletion on.' required='TRUE' />");
            info.xc("<input name='ColumnFamily#'   desc='The name of the column family to add to the table.' />");
            info.xc("<output name='Success'        desc='Used to determine if the deletion was successful.' />");
            info.xc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public new void t(IqM context)
        {
            d(context);
            this.X.pG("rowkey", "schema");
            // Without any ColumnFamily input, no JSON inputs are written at all, not even the
            // table name.
            if (this.X.Ht("ColumnFamily") > 0)
            {
                this.X.pD("JSONRequestPath", "/json/name");
                this.X.pD("JSONRequestValue", this.X.Hf("TableName"));
                // Families keep their input order: the i-th ColumnFamily value becomes
                // ColumnSchema[i], so two families yield ColumnSchema[0] and ColumnSchema[1].
                for (int i = 0; i < this.X.Ht("ColumnFamily"); i++)
                {
                    this.X.pD("JSONRequestPath", "/json/ColumnSchema[" + i + "]/name");
                    this.X.pD("JSONRequestValue", this.X.pU("ColumnFamily", i));
                }
            }
            // Any other statement type leaves the operation input unset when the request runs.
            if (V.GetStatementType() == EvdeFen.Sql.StatementType.INSERT)
            {
                this.X.pG("operation", "INSERT");
            }
            else if (V.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
            {
                this.X.pG("operation", "UPDATE");
            }
            else if (V.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
            {
                this.X.pG("operation", "DELETE");
            }
            O.rK(new GIG(), this.X, this);
        }

        public void lD(Isu row)
        {
            O.Hc();
        }
    }

    /// <summary>
    /// Runs a scan for a SELECT and pages through the results by handing a 'url|index' token back
    /// in rows@next.
    /// </summary>
    internal class SelectOperation : GaJ, Ik, Pb
    {
        /// <summary>
        /// Page counter carried in the rows@next token: a follow-up call reads it back from the
        /// token, and lD increments it for each row that has a url.
        /// </summary>
        private int pageIndex = 0;
        public new string j()
        {

            IlX info = new IlX();
            info.xc("<rsb:info                     " +
                "desc='Lists tables available for the dataset in the specified project.'>");
            info.xc("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.xc("<output name='*'              desc='Entities may be returned with many values.' />");
            info.xc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public new void t(IqM context)
        {
            d(context);

            // A follow-up page skips building the schema and the filter. RG.I breaks the rows@next
            // token at '|': the first part becomes url, the second part goes through RG.xA into
            // pageIndex, and PushSchema is set to FALSE.
            if (!RG.xW(this.X.Hf("rows@next")))
            {
                string[] parts = RG.I(this.X.Hf("rows@next"), false, "|");
                this.X.pG("url", parts[0]);
                pageIndex = RG.xA(parts[1]);
                this.X.pG("PushSchema", "FALSE");
            }
            else
            {
                EvdeFen.Sql.SqlStatement stmt = V.GetStatement();

                IIH<string, Entity> m;
                Entity ev;
                try
                {
                    // The table lookup is keyed by the lowercased select table name, and TableName
                    // is then reset to the entity's own name. Any failure ends in a kw prefixed
                    // 'Get table schema failed'.
                    m = this.q.GetTables(V.GetSelect());
                    ev = m.R(V.GetSelect().GetTableName().ToLower());
                    this.X.pG("TableName", ev.GetName());
                }
                catch (System.Exception e)
                {
                    throw new kw("Get table schema failed, " + IXM.J(e));
                }

                // Each selected column adds one SchemaColumnName#, SchemaType# and SchemaEncoding#
                // triple, in select order. Columns unknown to the entity get string type and None
                // encoding, and a known column without other:Encoding also falls back to None
                // through RG.NN.
                EvdeFen.Sql.SqlCollection<string> cc = stmt.GetColumnNames();
                for (int cci = 0; cci < cc.Size(); cci++)
                {
                    if (ev.ContainsFieldName(cc.Get(cci)))
                    {
                        EvdeFen.Sql.ColumnInfo cci2 = ev.GetColumn(cc.Get(cci));
                        this.X.pG("SchemaColumnName#", cci2.GetColumnName());
                        this.X.pG("SchemaType#", lc.L(cci2.GetDataType()));
                        this.X.pG("SchemaEncoding#", RG.NN(cci2.GetExtraInfo("other:Encoding"), "None"));
                    }
                    else
                    {
                        this.X.pG("SchemaColumnName#", cc.Get(cci));
                        this.X.pG("SchemaType#", "string");
                        this.X.pG("SchemaEncoding#", "None");
                    }
                }

                // The same Ilk object is handed to both BuildRequest and BuildColumns.
                Ilk conv = new Ilk();
                ApacheHBaseSearchAttributes baseFilter = J.BuildRequest(V.GetSelect(), bqb, ev, conv);

                int limit = V.GetSelect().GetLimit();
                ApacheHBaseSearchPage fl2 = null;
                // A positive LIMIT adds a page attribute of that size next to the criteria filter
                // from BuildRequest, and both sit under operator 0.
                if (limit > 0)
                {
                    fl2 = new ApacheHBaseSearchPage(limit);
                }

                ApacheHBaseSearch fl = new ApacheHBaseSearch();
                fl.SetOperator(0);
                fl.AddAttribute(fl2);
                fl.AddAttribute(baseFilter);

                this.X.pG("ScannerFilter", fl.ToJSONString());

                J.BuildColumns(V.GetSelect(), ev, this.X, conv);

                this.X.pG("PushSchema", "TRUE");
            }

            O.rK(new GII(), this.X, this);
        }

        /// <summary>
        /// When a returned row carries a url, the counter advances and the row gets rows@next as
        /// url|index. Starting from pageIndex 0, the first such row gets 'U|1', so the next call
        /// resumes with pageIndex 1.
        /// </summary>
        public void lD(Isu row)
        {
            if (!RG.xW(row.Hf("url")))
            {
                pageIndex++;
                row.pG("rows@next", row.Hf("url") + "|" + pageIndex);
            }
            O.Hc();
        }
    }

    /// <summary>
    /// Produces table names in this order of precedence: from TableName, then from the Tables list,
    /// else by listing through a GIk request.
    /// </summary>
    internal class SysTablesOperation : GaJ, Ik
    {
        public new string j()
        {

            IlX info = new IlX();
            info.xc("<rsb:info                     " +
                "desc='Lists tables available for the dataset in the specified project.'>");
            info.xc("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.xc("<output name='tablename'      desc='The name of the returned table.' />");
            info.xc("<output name='*'              desc='Entities may be returned with many values.' />");
            info.xc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public new void t(IqM context)
        {
            d(context);

            // A TableName input short-circuits: exactly that one name is written and nothing is
            // listed.
            if (this.X.Ht("TableName") > 0)
            {
                O.lz("TableName", this.X.Hf("TableName"));
                O.Hc();
                return;
            }
            // Each Tables entry is written as its own output row.
            if (this.X.Ht("Tables") > 0)
            {
                for (int i = 0; i < this.X.Ht("Tables"); i++)
                {
                    O.lz("TableName", this.X.pU("Tables", i));
                    O.Hc();
                }
                return; 
            }
            
            Isu[] tables = O.pl(new GIk(), this.X);

            foreach (Isu table in tables)
            {
                O.lz("tablename", table.Hf("name"));
                O.Hc();
            }

        } // SysTablesOperation::t

    }

    /// <summary>
    /// Shared helpers for the HBase REST calls: building the service URL, creating a scanner,
    /// writing schema rows and logging data. It also holds the input descriptor fragments and the
    /// RowKey column name that the operations use.
    /// </summary>
    internal class HBaseRestCore : Ia, z {

        protected internal IF Http = null;
        protected internal kv Error = null;
        protected internal bool Proceed = true;
        protected internal IqM Context = null;

        /// <summary>
        /// Returns connectionid only when RG.Z accepts context.Hl(""), with false as its fallback;
        /// otherwise the result is null.
        /// </summary>
        protected internal static string GetConnectionId(IqM context)
        {
            string connectionId = null;
            if (RG.Z(context.Hl(""), false))
            {
                connectionId = context.Hl("connectionid");
            }
            return connectionId;
        }
        public static string GetServiceUrl(Isu settings)
        {
            string url = RG.NN(settings.Hf("server"), "");
            if (!url.StartsWith("http:") && !url.StartsWith("https:"))
            {
                url = "http://" + url;
            }
            if (!RG.xW(settings.Hf("port")))
            {
                int hostStart = url.IndexOf("://") + 3;
                int pathStart = url.IndexOf("/", hostStart);
                if (-1 == pathStart)
                {
                    pathStart = url.Length;
                }
                string withPort = url.Substring(0, pathStart)
                    + ":" + settings.Hf("port") + url.Substring(pathStart);
                url = withPort;
            }
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>
        /// Builds a Scanner XML document with one column element per requested column and an
        /// optional filter, sets it on Http for &lt;base&gt;tablename/scanner, runs Http.w(), and
        /// returns the scanner location.
        /// </summary>
        protected internal string CreateScanner(IqM context)
        {
            Http = new IF(context.Hl(), GetConnectionId(context));
            string baseUrl = RG.NN(GetServiceUrl(context.Hl()), "");
            Http.v(baseUrl + context.Hl("tablename") + "/scanner");
            Http.b("text/xml");
            IlX scanner = new IlX();
            scanner.xc("<Scanner>");
            for (int i = 0; i < context.HS("columns"); i++)
            {
                scanner.xc("<column>").xc(RG.TC(context.ly("columns", i))).xc("</column>");
            }
            if (!RG.xW(context.Hl("scannerfilter")))
            {
                scanner.xc("<filter>").xc(context.Hl("scannerfilter")).xc("</filter>");
            }
            scanner.xc("</Scanner>");
            Http.C(scanner.ToString());
            try
            {
                // Content type and body are cleared after the call, and the finally block calls
                // Http.P() whether or not the call failed. A failure becomes a 'Could not create
                // scanner' kv.
                Http.w();
                Http.b("");
                Http.C("");
            }
            catch (System.Exception ex)
            {
                throw new kv("ApacheHBaseCore",
                    "Could not create scanner: " + ex.Message);
            }
            finally
            {
                Http.P();
            }

            string location;
            // In test-file mode, the location is a fixed placeholder; otherwise the location value
            // from Http.m() must be non-empty or the call fails.
            if (!RG.xW(Context.Hl(""))) {
                location = "http://__httptestfile";
            } else {
                string returned = RG.NN((string)Http.m()
                    .d("location"), "");
                if (RG.xW(returned))
                {
                    throw new kv("ApacheHBaseCore",
                        "Returned Location was empty.");
                }
                location = returned;
            }
            return location;
        }
        protected internal void WriteSchemaColumns(IqM context, ky schema)
        {
            context.Hp().Hi("*");
            context.lz("ColumnName", HBaseRestCore.RowKeyName);
            context.lz("TableName", context.Hl("TableName"));
            context.lz("IsKey", "true");
            context.lz("SystemDataType", "string");
            context.lz("Required", "false");
            context.lz("IsReadOnly", "false");
            context.lz("Description", "This is a generated column, "
                + "no description is available.");
            context.lz("@isschema", "true");
            context.Hc();
            // The array is sized from schema.P().s() and filled by the iterator, so both must
            // report the same number of columns.
            string[] columnNames = new string[schema.P().s()];
            Ila iterator =
                schema.P().I();
            int index = 0;
            while (iterator.xS())
            {
                columnNames[index] = (string)iterator.xr();
                index++;
            }

            columnNames = RG.TW(columnNames);
            for (int k = 0; k < columnNames.Length; k++)
            {

                context.Hp().Hi("*");
                context.lz("ColumnName", columnNames[k]);
                context.lz("TableName", context.Hl("TableName"));
                context.lz("IsKey", "false");
                context.lz("SystemDataType", schema.E(columnNames[k]));
                context.lz("Required", "false");
                context.lz("IsReadOnly", "false");
                context.lz("Description", "This is a generated column, " +
                    "no description is available.");
                context.lz("@isschema", "true");
                context.Hc();
            }
        }

        /// <summary>
        /// Logging runs only when logfile is set, and any exception is swallowed, so a logging
        /// failure never stops the caller.
        /// </summary>
        protected internal void LogData(IqM context, byte[] data)
        {
            try
            {
                if (!RG.xW(context.Hl("logfile")))
                {
                    Gc.R(context.Hl("logfile")).E(3, RG.TJ(data) + "\r\n", null, false);
                }
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// These members, down to S(int, long, int, byte[]), have empty bodies, so calls to them
        /// have no effect.
        /// </summary>
        public void c(int code, string text) { }
        public void l(string name, int code, string text) { }
        public void H(int code, string text) { }
        public void x(int code) { }
        public void x(int code, string text) { }
        public void B(string name, string value) { }
        public void p(int code, string name, string value) { }
        public void K(string text, bool[] flags) { }
        public void S(byte[] data, string first, string second, string third, bool[] flags) { }
        public void B(string text) { }

        public void S(string first, string second, string third, string fourth, string fifth, bool flag) { }
        public void K(int code) { }
        public void W(string name, int code, string text) { }
        public void S(int code, long position, int length, byte[] data) { }

        /// <summary>
        /// Column name the operations use to recognise the row key in statements and source rows
        /// and to emit it.
        /// </summary>
        public static string RowKeyName = "RowKey";
        public static string RowKeyParam = "rowkey";
        protected internal static string NamespaceInfo = "<ns name='http://www.melmetro.com/ns?ApacheHBaseOps/v1/' />";

        /// <summary>
        /// Descriptor fragments for the connection-level inputs, in the same &lt;input&gt; form as
        /// the operations' info strings.
        /// </summary>
        protected internal static string ConnectionInputs =
           "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
           "<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />" +
           "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
           "<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />" +
           "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />" +
           "<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />" +
           "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
           "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
           "<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
           "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
           "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
           "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
           "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
           "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
           "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>";

        /// <summary>
        /// The server and port names here are the settings that GetServiceUrl reads.
        /// </summary>
        protected internal static string ServerInputs =
            "<input name='server'     desc='The server where Apache HBase REST service is located.' />\r\n" +
            "<input name='port'       desc='The port used to connect to the Apache HBase REST service.' />";

        protected internal static string PageSizeInput =
            "<input name='pagesize'       desc='The size of the page.' />";

        protected internal static string PageTokenInput =
            "<input name='pagetoken'        desc='Page token, returned by a previous call, " +
            "to request the next page of results.' />";

        protected internal static string StartIndexInput =
            "<input name='startindex'       desc='The start index, used when paging through results' />";
    }
}
