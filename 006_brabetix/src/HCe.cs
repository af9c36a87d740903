/*
 * Runs a select query and turns the response into ordered result rows. PrepareRequest fills R in
 * one of two ways: it passes FetchXML through as written, or it builds a query from the parsed
 * SQL, either FetchXML or a QueryExpression as chosen by the QueryMethod connection property.
 * While building, MapSelectColumns gives every selected column a fixed slot in columnLocations and
 * records combine-key and alias mappings. This instance is handed to bnb.UF, and jG uses those
 * maps to reorder each row object into that slot order. For passthrough queries, jG only gathers
 * column names and rows, and ProcessResults then emits schema rows and reordered data rows.
 */
using System;
using EvdeFen.Sql;

namespace brabetix
{
    internal class HCe : HOU, CJ, Gy
    {
        /// <summary>
        /// Column metadata keyed by lowercased table name (every lookup below uses
        /// table.GetName().ToLower()); bnc.w fills it from the select before MapSelectColumns runs.
        /// </summary>
        private CCa<string, Ix> queryColumnsInfo;

        #region CJ Members

        public string T()
        {
            string strResult = null;
            return strResult;
        }

        /// <summary>
        /// PrepareRequest runs before the try, so a JI raised while building the request is not
        /// checked for an expired token, and f is not called for it.
        /// </summary>
        public void a(CvN p)
        {
            // Set rsb variables.
            P(p);

            // Create a RequestParameters variable with the current class metadata
            CJ requestParameters = PrepareRequest();

            // Start request process
            try
            {
                // Prepare metadata request.
                P();

                // Issue the commandtext request (HTTP Post for SOAP)
                e();

                // Apply processed data to RSBEx native data structures
                this.ProcessResults(requestParameters);
            }
            catch (JI soapException)
            {
                // If the security token has expired, regenerate a new
                // token and try again
                bool isExpiredTokenException = RO.sQ(
                        soapException.r(),
                        "The security context token is expired or is not valid"
                    );

                // Only the expired-token message is recovered from: the cached _expiredtime is
                // blanked, O(true) is called, and the response is parsed again. Any other JI is
                // rethrown through HRQ.A as a CoreException.
                if (isExpiredTokenException)
                {
                    // Clear out credential cache
                    bnc.SetConnectionProperty("_expiredtime", "");

                    // Refresh
                    O(true);
                    // The retry reuses requestParameters from PrepareRequest, so the request is
                    // not rebuilt. ProcessResults clears bufferedRows first, so rows from the
                    // failed attempt are not kept. A failure here is not caught by this catch and
                    // leaves the method after finally runs.
                    this.ProcessResults(requestParameters);

                }
                else
                {
                    throw HRQ.A("CoreException", RO.fM(soapException));
                }
            }
            finally
            {
                // f runs on both the success path and the failure path, including after the retry.
                this.f();
            }

        }
        #endregion

        /// <summary>
        /// Builds the FetchXml query string depending on whether or not the user has provided FetchXml
        /// </summary>
        /// <returns></returns>
        private string BuildQueryString()
        {
            try
            {
                // Get the FetchXml
                string strFetchXml = bnb.CC("FetchXml");
                // When RO.wX(strFetchXml) is false, the connection's FetchXml text is returned
                // unchanged and MapSelectColumns never runs. jG then builds columnLocations from
                // the columns that arrive in the response.
                if (!RO.wX(strFetchXml))
                {
                    // Mark the query as passthrough
                    isPassThrough = true;

                    return strFetchXml;
                }
                else
                {
                    // Convert the Statement object to a SqlSelectStatement object
                    SqlSelectStatement query = (SqlSelectStatement)this.I.GetSelect();


                    // Call getQueryInterfaceComparisonInfo to fill in missing ColumnInfo's
                    queryColumnsInfo = bnc.w(query);

                    // Build a colToLocation map since the ids must be constant
                    MapSelectColumns(query, queryColumnsInfo);

                    // Generate the query string
                    return bne.g(query, queryColumnsInfo, bnc.GetFunctionResolver(), bng);
                }
            }
            catch (Exception ex)
            {
                // Any failure here becomes a JI with an empty first argument, including a
                // GetSelect result that cannot be cast to SqlSelectStatement.
                throw new JI("", CKN.K(ex));
            }
        }

        /// <summary>
        /// Returns the statement's table name in lower case, or null when GetTableName returns
        /// null; PrepareRequest stores the result under entityset.
        /// </summary>
        private String GetEntitySetName()
        {
            string strEntityName;
            string strMetaDataEntity;
            strEntityName = this.I.GetStatement().GetTableName();
            strMetaDataEntity = null ;
            if (strEntityName != null)
            {
                strMetaDataEntity = strEntityName.ToLower();
            }

            return strMetaDataEntity;
        }

        private CJ PrepareRequest()
        {
            // Find any query parameters
            HOz jp = new HOz();
            try
            {
                jp.Modify(this.I);

            }
            catch (Exception ex)
            {
                throw new JI("", CKN.K(ex));
            }

            // QueryMethod defaults to FetchXML. Only a value that RO.sQ matches with
            // QueryExpression switches paths, and isQueryExpression is only ever set to true, so
            // it stays set for later calls on this instance.
            String strQueryMethod = RO.ss(bnc.GetConnectionProperty("QueryMethod"), "FetchXML");

            if (RO.sQ("QueryExpression", strQueryMethod))
            {
                isQueryExpression = true;
            }

            EvdeFen.Sql.SqlStatement query = this.I.GetStatement();

            // A statement that is already XML skips entity lookup, paging and column mapping. Its
            // text goes out as fetchxml, querypassthrough is true, and isPassThrough makes jG
            // gather columns as rows arrive.
            if (query is EvdeFen.Sql.SqlXmlStatement)
            {
                // Save the FetchXML
                isPassThrough = true;
                EvdeFen.Sql.SqlXmlStatement fetchSql = (EvdeFen.Sql.SqlXmlStatement)query;
                R.Wl("fetchxml", fetchSql.GetXmlString());

                // Mark this query as needing no further processing
                R.Wl("querypassthrough", "true");

                // Carry over the paging details of the next page
                SetNextPageInfo();

                return bni.mG();
            }
            else
            {
                // Find the Entity Name and set it in the request parameters
                R.Wl("entityset", GetEntitySetName());

                // Carry over the paging details of the next page
                SetNextPageInfo();

                // The QueryExpression path maps columns and sets paging inside
                // PrepareQueryExpression. The FetchXML path calls SetPaging before
                // BuildQueryString, so paging values are written even when BuildQueryString then
                // returns the FetchXml connection text unchanged.
                if (isQueryExpression)
                {
                    PrepareQueryExpression();

                    return bni.mG();
                }
                else
                {
                    // build the query and save it in the request parameters
                    SetPaging();
                    String strQueryString = BuildQueryString();
                    R.Wl("fetchxml", strQueryString);

                    return bni.mG();
                }
            }
        }
        /// <summary>
        /// Parses the response through bnb.UF with this instance as the row handler.
        /// Non-passthrough rows are pushed by jG during that call. Passthrough rows are only
        /// buffered there and are pushed by the code after it.
        /// </summary>
        private void ProcessResults(CJ iu)
        {
            // Clear previous results, if any
            bufferedRows.Clear();

            //if there are more results
            string nextRows = bnb.CC("rows@next");
            // hasMore reflects the rows@next value as it stood before this parse, not any value
            // the response may bring.
            bool hasMore = !RO.wX(nextRows);

            // Parse the response
            bnb.UF(iu, R, this);

            // Passthrough queries collect their rows first and push them here
            if (isPassThrough)
            {
                // Schema rows are pushed only when there was no rows@next value at the start, so a
                // call made while a next page is pending emits data rows without repeating the
                // schema.
                if (!hasMore)
                {
                    // Push a schema row for each column that was collected
                    CDC schemaKeys = columnLocations.r();
                    // Each schema row has two slots, with @isschema at 0 and ColumnName at 1. For
                    // example, a gathered column name turns into the values "true" and that name.
                    CDR htColumns = new CDR();
                    htColumns.h("@isschema", 0);
                    htColumns.h("ColumnName", 1);
                    // There is one schema row per key of columnLocations, in the order that map
                    // enumerates them.
                    while (schemaKeys.mD())
                    {
                        CPx rowData = new CPx();
                        rowData.b(2);
                        string columnName = (string)schemaKeys.mU();
                        rowData.L(
                            0,
                            "true"
                        );
                        rowData.L(
                            1,
                            columnName
                        );
                        // mU gets the column map and mD the values on the object returned by
                        // bnb.CW, and then bnb.CX is called; the data rows below use the same
                        // calls.
                        CIx dataRow = bnb.CW();
                        dataRow.mU(htColumns);
                        dataRow.mD(rowData);
                        bnb.CX();
                    }
                }

                // Sort each result row so that it is in the correct order and set any
                // blank columns to null
                for (int nRowID = 0; nRowID < this.bufferedRows.f(); nRowID++)
                {
                    // Each buffered tag carries its own name-to-index map (v) and its values (c).
                    // For example, if the tag maps name to 0 and columnLocations maps name to 3,
                    // the value at index 0 is written to index 3 of rowResult.
                    CUR rowSource = (CUR)this.bufferedRows.w(nRowID);

                    CPx rowResult = new CPx();
                    rowResult.b(columnLocations.Q());

                    CPx rowData = rowSource.c();
                    CDR ihtColumns = rowSource.v();

                    // Get the first enumeration
                    CDC aenumerator = ihtColumns.r();

                    while (aenumerator.mD())
                    {
                        string columnname = (string)aenumerator.mU();
                        // Tag columns missing from columnLocations are dropped; in passthrough
                        // mode they cannot be missing, because jG registered every name it saw.
                        if (columnLocations.ContainsKey(columnname))
                        {
                            int nRowFrom = (int)ihtColumns.A(columnname);
                            int nRowTo = (int)columnLocations.A(columnname);
                            // When nRowTo is not below rowResult.f(), the write is skipped instead
                            // of extending the row.
                            if (nRowTo < rowResult.f())
                            {
                                rowResult.L(
                                    nRowTo,
                                    rowData.w(nRowFrom)
                                );
                            }
                        }
                    }

                    // Import the column values
                    bnb.CW().mU(columnLocations);
                    bnb.CW().mD(rowResult);
                    bnb.CX();
                }
            }
        }

        #region CIx Members

        /// <summary>
        /// Handles one row object. CIt.s gives the tag, whose c() holds the values and whose v()
        /// maps column names to their indexes in those values.
        /// </summary>
        public void jG(CIx dataobject)
        {
            CUR tag = ((CIt)dataobject).s();

            CPx values = tag.c();
            CDR keys = tag.v();

            if (keys.A("postponeuntil") != null)
            {
                // The replacement only happens when the Hours part of the local UTC offset is
                // positive. An offset of +00:30 has Hours 0, and zero or negative offsets leave
                // the value as received.
                bool checkIfTimeShifted = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours > 0;
                if (checkIfTimeShifted)
                {
                    int index = RO.x(keys.A("postponeuntil").ToString(), -1);
                    if (index > -1)
                    {
                        Object dateObj = values.t(index);
                        if (dateObj != null)
                        {
                            String strDate = dateObj.ToString().Trim();
                            // Only values whose text starts with 9999-12-31T23:59:59 are replaced;
                            // any other postponeuntil value is kept.
                            if (strDate.StartsWith("9999-12-31T23:59:59"))
                            {
                                values.L(index, GetMaxDateValue(strDate));
                            }
                        }
                    }

                }
            }

            // Non-passthrough rows are rebuilt into columnLocations order and pushed right away.
            // Passthrough rows only add to columnLocations and are buffered for ProcessResults.
            if (!isPassThrough)
            {
                // Prepare the return type
                CPx rowResult = new CPx();
                rowResult.b(columnLocations.Q());

                CDC schemaKeys = keys.r();
                while (schemaKeys.mD())
                {
                    string columnname = (string)schemaKeys.mU();
                    int nReadRow = (int)keys.A(columnname);

                    // In QueryExpression mode a response name can be a source column name.
                    // sourceColumnAliases turns it into the select alias so that the
                    // columnLocations lookup below finds the alias's slot.
                    if (isQueryExpression)
                    {
                        if (sourceColumnAliases.ContainsKey(columnname))
                        {
                            columnname = sourceColumnAliases.J(columnname);
                        }
                    }

                    if (columnLocations.ContainsKey(columnname))
                    {
                        int nDestRow = (int)columnLocations.A(columnname);

                        // A combine-key column is written as its own value followed by each extra
                        // key's value, each joined by '|'. For example, value A with extra keys
                        // holding B and C becomes "A|B|C".
                        if (combineKeyColumns.ContainsKey(columnname))
                        {
                            int nDUCombineKey = -1;
                            int lCombineKey = -1;
                            // The index read here is the same one as nReadRow.
                            nDUCombineKey = (int)keys.A(columnname);

                            CDB combineData = new CDB();
                            combineData.mI(values.w(nDUCombineKey));

                            CCU<String> columnNames = combineKeyColumns.J(columnname);
                            for (int i = 0; i < columnNames.t(); i++)
                            {
                                lCombineKey = (int)keys.A(columnNames.oH(i));
                                combineData.mI("|").mI(values.w(lCombineKey));
                            }
                            rowResult.L(
                                nDestRow,
                                combineData.ToString()
                            );
                        }
                        else
                        {
                            rowResult.L(
                                nDestRow,
                                values.w(nReadRow)
                            );
                        }
                    }

                    // aliasColumns keys are alias plus "_" plus referencename, as built in
                    // MapColumn. For example, alias acct with referencename name gives acct_name,
                    // so a response column acct_name is also copied into acct's slot.
                    if (aliasColumns.ContainsKey(columnname))
                    {
                        int nDestRow2 = (int)columnLocations.A(aliasColumns.A(columnname));
                        rowResult.L(
                            nDestRow2,
                            values.w(nReadRow)
                        );
                    }
                }

                // if more results are available and a tag maps to it, then add it
                // to the overall row
                if (keys.ContainsKey("rows@next"))
                {
                    // rows@next is recorded in columnLocations at columnLocations.Q(), and its
                    // value is appended with Add, so it follows the mapped slots.
                    int nDestRow = (int)keys.A("rows@next");
                    columnLocations.h("rows@next", columnLocations.Q());
                    rowResult.Add(
                        values.w(nDestRow)
                    );
                }

                bnb.CW().mD(rowResult);
                bnb.CW().mU(columnLocations);

                // The tag is also added to bufferedRows, which ProcessResults clears at the start
                // of its next parse.
                this.bufferedRows.Add(tag);

                bnb.CX();
            }
            else
            {
                // Build a defined collections of columns
                CDC schemaKeys = keys.r();
                while (schemaKeys.mD())
                {
                    string columnname = (string)schemaKeys.mU();

                    // A name is registered at columnLocations.Q() only the first time it appears,
                    // so each column keeps the slot from the first row that contained it.
                    if (!columnLocations.ContainsKey(columnname))
                    {
                        columnLocations.h(columnname, columnLocations.Q());
                    }
                }

                this.bufferedRows.Add(tag);
            }
        }
        #endregion

        /// <summary>
        /// Maps all columns of a table selected through a wildcard to result locations.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="query"></param>
        /// <param name="columnsData"></param>
        /// <param name="isJoinQuery"></param>
        private void MapWildcardColumns(SqlTable table, SqlSelectStatement query, Ix columnsData, bool isJoinQuery)
        {
            // Get the table for all wildcard columns if needed
            String strTableName = "";
            // In a join, strTableName prefixes column names for joined tables only and stays empty
            // for the main table, while strTableAlias prefixes extra combine keys for every table.
            // Outside a join, both prefixes stay empty.
            String strTableAlias = "";
            if (isJoinQuery)
            {
                if (table != query.GetTable())
                {
                    strTableName = table.HasAlias() ? table.GetAlias().ToLower() : table.GetName().ToLower();
                }
                strTableAlias = table.HasAlias() ? table.GetAlias().ToLower() : table.GetName().ToLower();
            }

            // This loop handles the wildcard columns
            for (int cinfo = 0; cinfo < columnsData.K(); cinfo++)
            {
                // nInsertRow is read once per column before any insert, so the internal name, the
                // key source name and its _id form all point at the same slot.
                int nInsertRow = columnLocations.Q();

                string strInternalColumnName = columnsData.Uq(cinfo, "internalcolumnname");
                bool bKeyColumn = RO.K(columnsData.Uq(cinfo, "iskey"), false);
                // For example, internal name name in a joined table with alias c becomes c.name
                // before it goes through RO.wR; main-table columns get no prefix.
                string colname = RO.wR(RO.wX(strTableName) ? strInternalColumnName : strTableName + "." + strInternalColumnName);

                // Map the column name to a location
                // Take an old name and map it to a new name
                if (!columnLocations.ContainsKey(colname))
                {
                    columnLocations.h(colname, nInsertRow);
                }

                // Key columns also register their source name at the same slot, with _id appended
                // for owner, lookup and customer types. For example, a lookup with source name
                // primarycontact gets primarycontact_id.
                if (bKeyColumn)
                {
                    string strColumnType = columnsData.Uq(cinfo, "datasourcedatatype");
                    string sourceColumnName = columnsData.Uq(cinfo, "sourcecolumnname");
                    string strColumnSource = RO.wR(RO.wX(strTableName) ? sourceColumnName : strTableName + "." + sourceColumnName);

                    if (RO.sQ(strColumnType, "owner") || RO.sQ(strColumnType, "lookup") || RO.sQ(strColumnType, "customer"))
                    {
                        if (!columnLocations.ContainsKey(strColumnSource + "_id"))
                        {
                            columnLocations.h(strColumnSource + "_id", nInsertRow);
                        }
                    }
                    else
                    {
                        if (!columnLocations.ContainsKey(strColumnSource))
                        {
                            columnLocations.h(strColumnSource, nInsertRow);
                        }
                    }
                }

                // If there are any extra combine keys for the table, then map those
                // as well
                string strExtraCombineKeys = columnsData.Uq(cinfo, "extracombinekey");
                String extraCombineKeyTypes = columnsData.Uq(cinfo, "extracombinetype");
                // Extra combine keys are skipped in QueryExpression mode. keyTypes[i] is indexed
                // for every key name, so extracombinetype needs at least as many pieces as
                // extracombinekey.
                if (!RO.wX(strExtraCombineKeys) && !isQueryExpression)
                {
                    String[] keyNames = RO.sN(strExtraCombineKeys, ",");
                    String[] keyTypes = RO.sN(extraCombineKeyTypes, ",");
                    CCU<String> extraKeyNames = new CCU<String>();

                    for (int i = 0; i < keyNames.Length; i++)
                    {
                        // For example, pieces a and b with types lookup and string under alias t
                        // give t.ExtraCombineKey_a_id and t.ExtraCombineKey_b.
                        String keyName = "ExtraCombineKey_" + keyNames[i];
                        if (RO.sQ(keyTypes[i], "lookup"))
                        {
                            keyName = keyName + "_id";
                        }

                        if (!RO.wX(strTableAlias))
                        {
                            keyName = strTableAlias + "." + keyName;
                        }

                        extraKeyNames.Add(keyName);
                    }

                    // Map the column holding the combined value to its extra keys
                    String finalColName = "";

                    // Add the data
                    string strColumnType = columnsData.Uq(cinfo, "datasourcedatatype");
                    // The target name gets _id only for the lookup type here, not for owner or
                    // customer, and the table prefix is added only when strTableName is set.
                    string strColumnSource = RO.sQ(strColumnType, "lookup") ? columnsData.Uq(cinfo, "sourcecolumnname") + "_id" : columnsData.Uq(cinfo, "sourcecolumnname");

                    if (RO.wX(strTableName))
                    {
                        finalColName = strColumnSource;
                    }
                    else
                    {
                        finalColName = String.Format("{0}.{1}", strTableName, strColumnSource);
                    }

                    combineKeyColumns.M(finalColName, extraKeyNames);
                }
            }
        }

        /// <summary>
        /// Maps a single selected column to its result location.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="query"></param>
        /// <param name="column"></param>
        /// <param name="extraInfo"></param>
        /// <param name="isJoinQuery"></param>
        private void MapColumn(SqlTable table, SqlSelectStatement query, SqlColumn column, ColumnInfo extraInfo, bool isJoinQuery)
        {
            String strTableName = "";
            String finalColName = "";
            String strTableAlias = "";

            // The slot index is read once, before any insert, so the result name and its key
            // entries share one slot.
            int knNextInsertRow = columnLocations.Q();

            String strInternalColumnName = extraInfo.GetExtraInfo("internalcolumnname");
            bool bKeyColumn = RO.K(extraInfo.GetExtraInfo("iskey"), false);

            // With an alias, the lowercased alias is the result name for every kind of column.
            // Without one, formula columns still use GetAlias and other columns use the lowercased
            // internal column name.
            if (column.HasAlias())
            {
                if (column is SqlFormulaColumn)
                {
                    finalColName = column.GetAlias().ToLower();
                }
                else
                {
                    finalColName = column.GetAlias().ToLower();
                }

                String strReferenceName = extraInfo.GetExtraInfo("referencename");
                if (!RO.wX(strReferenceName))
                {
                    // A column with a referencename but no extracombinekey registers
                    // alias_referencename in aliasColumns, which jG uses to copy that response
                    // value into the alias's slot.
                    if (RO.wX(extraInfo.GetExtraInfo("extracombinekey")))
                    {
                        finalColName = column.GetAlias().ToLower();
                        aliasColumns.h(finalColName + "_" + strReferenceName, finalColName);
                    }
                }

                if (isQueryExpression)
                {
                    // jG translates response names through sourceColumnAliases before it looks up
                    // columnLocations, so the source name must map to the same lowercased alias
                    // used as the result name.
                    sourceColumnAliases.M(extraInfo.GetExtraInfo("sourcecolumnname"), column.GetAlias().ToLower());
                }
            }
            else
            {
                finalColName = (column is SqlFormulaColumn) ? column.GetAlias().ToLower() : strInternalColumnName.ToLower();
            }

            // Both prefixes are the table alias or table name; unlike MapWildcardColumns, the main
            // table of a join is prefixed too.
            if (isJoinQuery)
            {
                strTableName = table.HasAlias() ? table.GetAlias().ToLower() : table.GetName().ToLower();
                strTableAlias = table.HasAlias() ? table.GetAlias().ToLower() : table.GetName().ToLower();
            }

            // Aliased columns are never table-prefixed. Two columns with the same alias therefore
            // share one slot, because the second one fails the ContainsKey check below.
            if (!RO.wX(strTableName) && !column.HasAlias())
            {
                finalColName = strTableName + "." + finalColName;
            }

            // Take an old name and map it to a new name
            if (!columnLocations.ContainsKey(finalColName))
            {
                columnLocations.h(finalColName, knNextInsertRow);
            }

            // Add the key map for foreign key lookups
            if (bKeyColumn && !(column is SqlFormulaColumn))
            {
                string strColumnType = extraInfo.GetExtraInfo("datasourcedatatype");
                String sourceColumnName = column.HasAlias() ? column.GetAlias().ToLower() : extraInfo.GetExtraInfo("sourcecolumnname");

                if (isQueryExpression)
                {
                    // In QueryExpression mode the source column name replaces the alias for the
                    // key entry, and it is table-prefixed when unaliased in a join.
                    sourceColumnName = extraInfo.GetExtraInfo("sourcecolumnname");
                }

                if (!RO.wX(strTableName) && !column.HasAlias())
                {
                    sourceColumnName = strTableName + "." + sourceColumnName;
                }

                if (RO.sQ(strColumnType, "owner") || RO.sQ(strColumnType, "lookup") || RO.sQ(strColumnType, "customer"))
                {
                    columnLocations.h(sourceColumnName + "_id", knNextInsertRow);
                }
                else
                {
                    columnLocations.h(sourceColumnName, knNextInsertRow);
                }
            }

            // If there are any extra key combines, add those to the mapping
            string strExtraCombineKeys = extraInfo.GetExtraInfo("extracombinekey");
            string strExtraCombineKeyTypes = extraInfo.GetExtraInfo("extracombinetype");
            if (!RO.wX(strExtraCombineKeys) && !isQueryExpression)
            {
                String[] keyNames = RO.sN(strExtraCombineKeys, ",");
                String[] keyTypes = RO.sN(strExtraCombineKeyTypes, ",");
                CCU<String> extraCombineKeys = new CCU<String>();

                for (int i = 0; i < keyNames.Length; i++)
                {
                    String keyName = "ExtraCombineKey_" + keyNames[i];
                    if (RO.sQ(keyTypes[i], "lookup"))
                    {
                        keyName = keyName + "_id";
                    }

                    if (!RO.wX(strTableAlias))
                    {
                        keyName = strTableAlias + "." + keyName;
                    }

                    extraCombineKeys.Add(keyName);
                }

                String finalCols = "";
                string strColumnType = extraInfo.GetExtraInfo("datasourcedatatype");
                strInternalColumnName = (column.HasAlias()) ? column.GetAlias().ToLower() : extraInfo.GetExtraInfo("sourcecolumnname");

                // An aliased column always gets alias_id, whatever its type. Otherwise a lookup
                // gets _id, and a prefix is added when strTableName is set; for example, an
                // unaliased lookup parentaccount in table a gives a.parentaccount_id.
                if (column.HasAlias())
                {
                    finalCols = strInternalColumnName + "_id";
                }
                else if (RO.sQ(strColumnType, "lookup"))
                {
                    if (!RO.wX(strTableName))
                    {
                        finalCols = String.Format("{0}.{1}_id", strTableName, strInternalColumnName);
                    }
                    else
                    {
                        finalCols = String.Format("{0}_{1}", strInternalColumnName, "id");
                    }
                }
                else
                {
                    if (!RO.wX(strTableName))
                    {
                        finalCols = String.Format("{0}.{1}", strTableName, strInternalColumnName);
                    }
                    else
                    {
                        finalCols = String.Format("{0}", strInternalColumnName);
                    }
                }

                combineKeyColumns.M(finalCols, extraCombineKeys);
            }
        }

        /// <summary>
        /// Only columnLocations and combineKeyColumns are cleared here; aliasColumns and
        /// sourceColumnAliases keep the entries from earlier calls.
        /// </summary>
        private void MapSelectColumns(SqlSelectStatement query, CCa<string, Ix> columnsInfo)
        {
            // Need to go through the columns in the select clause and create a column info for each
            // column.  Based on whether there are any wildcards or not, we want to do certain things
            columnLocations.Clear();
            combineKeyColumns.Clear();

            SqlCollection<SqlColumn> selectColumns = query.GetColumns();
            // Without a join, nothing is mapped unless columnsInfo has an entry for the main
            // table's lowercased name. A formula column maps each of its parameters, and a
            // wildcard parameter maps every column info for which columnsData.PS is true.
            if (!query.IsJoinQuery())
            {
                SqlTable table = query.GetTable();
                if (columnsInfo.ContainsKey(table.GetName().ToLower()))
                {
                    for (int select_column = 0; select_column < selectColumns.Size(); select_column++)
                    {
                        SqlColumn column = selectColumns.Get(select_column);
                        if (column is SqlFormulaColumn)
                        {
                            SqlFormulaColumn formulacolumn = (SqlFormulaColumn)column;
                            for (int parameter = 0; parameter < formulacolumn.GetParameters().Size(); parameter++)
                            {
                                SqlExpression param = formulacolumn.GetParameters().Get(parameter);
                                if (param is SqlWildcardColumn)
                                {
                                    Ix columnsData = columnsInfo.J(table.GetName().ToLower());
                                    for (int columnInfo = 0; columnInfo < columnsData.K(); columnInfo++)
                                    {
                                        if (columnsData.PS(columnInfo))
                                        {
                                            this.MapColumn(table, query, column, columnsData.P(columnInfo), false);
                                        }
                                    }
                                }
                                else if (param is SqlGeneralColumn)
                                {
                                    String columnName = ((SqlGeneralColumn)param).GetColumnName();
                                    this.MapColumn(table, query, column, columnsInfo.J(table.GetName().ToLower()).w(columnName), false);
                                }
                            }
                        }
                        else if (column is SqlWildcardColumn)
                        {
                            // A plain wildcard goes through MapWildcardColumns, which maps every
                            // column info of the table, not only those that pass PS.
                            this.MapWildcardColumns(table, query, columnsInfo.J(table.GetName().ToLower()), false);
                        }
                        else
                        {
                            this.MapColumn(table, query, column, columnsInfo.J(table.GetName().ToLower()).w(column.GetColumnName()), false);
                        }
                    }
                }
            }
            else
            {
                // In a join, each select column is resolved to its table first, and columns whose
                // table cannot be found are skipped without mapping.
                for (int select_column = 0; select_column < selectColumns.Size(); select_column++)
                {
                    SqlColumn column = selectColumns.Get(select_column);
                    SqlTable table = GetSelectColumnTable(column, query);
                    if (table != null)
                    {
                        if (column is SqlWildcardColumn)
                        {
                            this.MapWildcardColumns(table, query, columnsInfo.J(table.GetName().ToLower()), true);
                        }
                        else if (column is SqlFormulaColumn)
                        {
                            SqlFormulaColumn formulacolumn = (SqlFormulaColumn)column;
                            for (int parameter = 0; parameter < formulacolumn.GetParameters().Size(); parameter++)
                            {
                                SqlExpression param = formulacolumn.GetParameters().Get(parameter);
                                if (param is SqlWildcardColumn)
                                {
                                    Ix columnsData = columnsInfo.J(table.GetName().ToLower());
                                    for (int columnInfo = 0; columnInfo < columnsData.K(); columnInfo++)
                                    {
                                        if (columnsData.PS(columnInfo))
                                        {
                                            this.MapColumn(table, query, column, columnsData.P(columnInfo), false);
                                        }
                                    }
                                }
                                else if (param is SqlGeneralColumn)
                                {
                                    String columnName = ((SqlGeneralColumn)param).GetColumnName();
                                    this.MapColumn(table, query, column, columnsInfo.J(table.GetName().ToLower()).w(columnName), false);
                                }
                            }
                        }
                        else
                        {
                            this.MapColumn(table, query, column, columnsInfo.J(table.GetName().ToLower()).w(column.GetColumnName()), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Given a column and a select statement, this method determines which of the tables
        /// that participateing in the select statement that the column is indeed reffering to.
        /// </summary>
        /// <param name="col">The column to determine.</param>
        /// <param name="q">The Select statement to inspect.</param>
        /// <returns>The reference table.</returns>
        private static SqlTable GetSelectColumnTable(SqlColumn col, SqlSelectStatement q)
        {
            // A column without a table of its own is taken to belong to the main table. The main
            // table is compared first and the joins follow in order, matching by name or alias
            // through RO.sQ; the first match wins and null means no match.
            SqlTable refTable = col.GetTable() == null ? q.GetTable() : col.GetTable();
            if (RO.sQ(refTable.GetName(), q.GetTable().GetName()) || RO.sQ(refTable.GetAlias(), q.GetTable().GetAlias()))
            {
                return q.GetTable();
            }

            for (int i = 0; i < q.GetJoins().Size(); i++)
            {
                SqlJoin join = q.GetJoins().Get(i);
                SqlTable compareTable = join.GetTable();
                if (RO.sQ(refTable.GetName(), compareTable.GetName()) || RO.sQ(refTable.GetAlias(), compareTable.GetAlias()))
                {
                    return compareTable;
                }
            }
            return null;
        }
        /// <summary>
        /// Sets the paging parameters of the request from the limit and offset of the query
        /// </summary>
        private void SetPaging()
        {
            // paging
            int pagenum = 0;
            // When limit is positive, the results count goes into HJO.LJ and the in-page offset
            // (or the raw offset when below one page) into HJO.Lp. HJO.LA gets the page number
            // only on the paged branch.
            int pagesize = 0;
            int results = 0;

            // default page size to 50
            int dupdate = bnc.N(HJO.LV, 50);

            // Determine paging
            SqlSelectStatement selectStatement = (SqlSelectStatement)this.I.GetSelect();
            int limit = selectStatement.GetLimit();
            int offset = selectStatement.GetOffset();

            // A negative offset is treated as 0.
            if (offset < 0)
            {
                offset = 0;
            }

            // With no positive limit, this method writes nothing to R.
            if (limit > 0)
            {
                // Example with page size 50: offset 120 and limit 10 give pagesize 20, pagenum 3
                // and results 30. Offset 100 and limit 10 give pagesize 0, pagenum 3 and results
                // 10.
                if (offset >= dupdate)
                {
                    // paging query
                    if (offset % dupdate == 0)
                    {
                        // no offset within a page
                        pagesize = 0;
                        pagenum = offset / dupdate + 1;
                        results = limit;
                    }
                    else
                    {
                        // add offset
                        pagesize = offset % dupdate;
                        pagenum = offset / dupdate + 1;
                        results = pagesize + limit;
                    }

                    R.Wl(HJO.LJ, String.Concat(results));
                    R.Wl(HJO.Lp, String.Concat(pagesize));

                    // set the page number unless one is already set
                    if (RO.wX(R.Cn(HJO.LA)) && pagenum > 0)
                    {
                        R.Wl(HJO.LA, String.Concat(pagenum));
                    }
                }
                else
                {
                    // Offsets below one page stay on the first page. For example, offset 20 and
                    // limit 10 give results 30, and 20 goes into HJO.Lp.
                    if (offset == 0)
                    {
                        results = limit;
                    }
                    else
                    {
                        results = offset + limit;
                    }

                    R.Wl(HJO.LJ, String.Concat(results));
                    R.Wl(HJO.Lp, String.Concat(offset));
                }
            }
        }

        /// <summary>
        /// Carry the paging details of the next page into the request parameters
        /// </summary>
        private void SetNextPageInfo()
        {
            // Determine if there is more than one page required
            if (!RO.wX(bnb.CC("rows@next")))
            {
                string strXML = bnb.CC("rows@next");
                // The pieces of rows@next split on CRLF map by position: piece 0 goes to
                // resultsreturned and piece 1 to pagecount, each through RO.x with 0 as the second
                // argument, and piece 2 goes to cookiestring as text. Only pieces that exist are
                // written, and any beyond three are ignored.
                string[] returnValues = RO.sN(strXML, "\r\n");
                for (int i = 0; i < returnValues.Length; i++)
                {
                    if (i == 0)
                    {
                        int resultsReturned = RO.x(returnValues[0], 0);
                        R.Wl("resultsreturned", String.Concat(resultsReturned));
                    }
                    else if (i == 1)
                    {
                        int pageCount = RO.x(returnValues[1], 0);
                        R.Wl("pagecount", String.Concat(pageCount));
                    }
                    else if (i == 2)
                    {
                        String cookies = returnValues[2];
                        R.Wl("cookiestring", cookies);
                    }
                }
            }
        }

        /// <summary>
        /// isQueryExpression is already true when this runs, so MapSelectColumns fills
        /// sourceColumnAliases and skips extra combine keys. The three HCJ results of the mapped
        /// select go into R under HJO.Lf, HJO.Lk and HJO.LW, and failures become JI.
        /// </summary>
        private void PrepareQueryExpression()
        {
            SqlSelectStatement select = (SqlSelectStatement)this.I.GetSelect();

            // Call getQueryInterfaceComparisonInfo to fill in missing ColumnInfo's
            try
            {
                queryColumnsInfo = bnc.w(select);
                MapSelectColumns(select, queryColumnsInfo);

                SetPaging();
                R.Wl(HJO.Lf, HCJ.d(select, queryColumnsInfo));
                R.Wl(HJO.Lk, HCJ.J(select, queryColumnsInfo));
                R.Wl(HJO.LW, HCJ.t(select, queryColumnsInfo));

            }
            catch (Exception ex)
            {
                throw new JI("", CKN.K(ex));
            }
        }

        /// <summary>
        /// Static, so the value is computed once and reused by all instances.
        /// </summary>
        private static string maxDateValue = null;
        private bool isQueryExpression = false;
        /// <summary>
        /// Set by PrepareRequest for an XML statement, or by BuildQueryString when FetchXml is
        /// given. It switches jG to gathering and ProcessResults to emitting the buffered rows.
        /// </summary>
        private bool isPassThrough = false;

        /// <summary>
        /// Returns maxDateValue, computing it through Js.M only while it is still null.
        /// </summary>
        private static string GetMaxDateValue(string dateString)
        {
            string response;
            if (maxDateValue == null)
            {
                maxDateValue = Js.M("", false).nm("");
            }
            response = maxDateValue;
            return response;
        }

        /// <summary>
        /// Row tags kept by jG. ProcessResults clears them before each parse and, in passthrough
        /// mode, reorders and pushes them afterwards.
        /// </summary>
        private CPx bufferedRows = new CPx();
        /// <summary>
        /// Maps a column name to its result slot. Several names (internal, source, _id form,
        /// rows@next) can point to one slot or add slots, and every pushed row is laid out by it.
        /// </summary>
        private CDR columnLocations = new CDR();
        /// <summary>
        /// Maps alias_referencename to the alias, so jG writes that response value into the alias's
        /// slot as well.
        /// </summary>
        private CDR aliasColumns = new CDR();
        /// <summary>
        /// Maps a target column to the extra key columns whose values jG appends after it,
        /// separated by '|'.
        /// </summary>
        private CCa<string, CCU<String>> combineKeyColumns = new CCa<string, CCU<String>>();
        /// <summary>
        /// Maps a source column name to its lowercased select alias; jG consults it only in
        /// QueryExpression mode.
        /// </summary>
        private CCa<string, string> sourceColumnAliases = new CCa<string, string>();
    }
}
