/*
 * Implements metadata and update procedures for a CRM connection: listing picklist options,
 * reading an STS URL, listing an entity's columns, listing tables, and setting an entity's state
 * and status. It also includes static helpers that choose a client class from the connection's
 * version setting. Each procedure class passes itself and this.R to UF, and its jG method is the
 * only place where result rows enter the collections it reads afterwards. HCN runs HCa to get
 * column metadata, and HCa first runs HCm to map the requested table name to an entity set. Most
 * procedures use one retry rule: a JI reporting an expired security context token clears
 * "_expiredtime", calls O(true) and runs the work once more, while any other JI is rethrown as a
 * CoreException.
 */
using EvdeFen.Sql;
using System;

namespace brabetix
{
    // spPicklist
    internal class HCN : HOU, CJ, Gy
    {
        /// <summary>
        /// Runs ReadOptionSets between HOU.T.Q and HOU.T.t, writing acquire and release messages to
        /// the bnh log when RO.wX is false for bnh. On an expired-token JI it clears
        /// "_expiredtime", calls O(true) and retries ReadOptionSets once, without calling e again.
        /// A failure in that retry escapes unwrapped. The finally block runs once, covering both
        /// attempts. Exceptions that are not JI are not caught here.
        /// </summary>
        public void a(CvN xmlStructure)
        {
            // Every a method in this file calls P before it reads any input or connection
            // property.
            P(xmlStructure);

            try
            {
                try
                {
                    HOU.T.Q();

                    if (!RO.wX(bnh))
                    {
                        Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", this.R.Cn("connectionid"));
                    }

                    this.e();
                    this.ReadOptionSets(xmlStructure, bni);
                }
                catch (JI x)
                {
                    if (RO.sQ(x.r(), "The security context token is expired or is not valid"))
                    {
                        // The property is cleared before O(true), so the retry starts from a
                        // renewed state. HCa does the same thing through its renew flag.
                        bnc.SetConnectionProperty("_expiredtime", "");
                        this.O(true);
                        this.ReadOptionSets(xmlStructure, bni);
                    }
                    else
                    {
                        throw HRQ.A("CoreException", RO.fM(x));
                    }
                }
            }
            finally
            {
                HOU.T.t();

                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", this.R.Cn("connectionid"));
                }
            }
        }

        /// <summary>
        /// Gets column metadata, keeps only Picklist, state and status columns, and emits one
        /// output row for each option line that passes the filters. There are four optional
        /// filters: displayname against crmdisplayname, columnname against the column's columnname,
        /// OptionSetInt against the option value, and OptionSetString against the option label.
        /// Each filter applies only when RO.wX is false for it.
        /// </summary>
        private void ReadOptionSets(CvN xmlStructure, HOs xmlMessage)
        {
            string displayName = xmlStructure.CC("displayname");
            string columnName = xmlStructure.CC("columnname");
            string optionSetInt = xmlStructure.CC("OptionSetInt");
            string optionSetString = xmlStructure.CC("OptionSetString");
            string tableName = xmlStructure.CC("tablename");

            // jG only ever appends. Clearing here stops a retry from seeing the rows gathered by
            // the failed first attempt.
            columns.Clear();

            // With no tablename input, the rows come from bni.VB(). Otherwise HCa runs for the
            // named table.
            if (RO.wX(tableName))
            {
                ((Cvw)xmlStructure).UF(bni.VB(), this.R, this);
            }
            else
            {
                // The table name passes through m.b before it is stored as the "table" value in
                // this.R for HCa's run.
                string table = m.b(tableName);
                this.R.Wl("table", table);
                ((Cvw)xmlStructure).UF(new HCa(), this.R, this);
            }

            for (int j = 0; j < columns.f(); j++)
            {
                CIx column = (CIx)columns.w(j);
                string dataType = column.Cn("DATASOURCEDATATYPE");

                // Columns whose DATASOURCEDATATYPE is not Picklist, state or status by RO.sQ carry
                // no option list and are skipped.
                if (!RO.sQ(dataType, "Picklist") && !RO.sQ(dataType, "state") && !RO.sQ(dataType, "status"))
                {
                    continue;
                }

                string values = column.Cn("Values");
                string sourceColumnName = column.Cn("columnname");
                string crmDisplayName = column.Cn("crmdisplayname");

                if (!RO.wX(displayName) && !RO.sQ(crmDisplayName, displayName))
                {
                    continue;
                }

                if (!RO.wX(columnName) && !RO.sQ(sourceColumnName, columnName))
                {
                    continue;
                }

                // The Values text holds one option per line. Lines for which RO.wX holds, and
                // lines with no tab, produce nothing.
                string[] lines = RO.sN(values, "\n");

                for (int h = 0; h < lines.Length; h++)
                {
                    string line = lines[h];

                    if (RO.wX(line))
                    {
                        continue;
                    }

                    // CDy.M receives the span before the first tab as the label and the span after
                    // it as the value. A second tab cuts the value again. For example,
                    // "Active\t0\tx" yields label "Active" and value "0\tx", which the next step
                    // cuts to "0".
                    if (line.IndexOf("\t") > -1)
                    {
                        string label = CDy.M(line, 0, line.IndexOf("\t"));
                        string value = CDy.M(line, line.IndexOf("\t") + 1, line.Length);

                        if (value.IndexOf("\t") > 0)
                        {
                            value = CDy.M(value, 0, value.IndexOf("\t"));
                        }

                        if (!RO.wX(optionSetInt) && !RO.sQ(value, optionSetInt))
                        {
                            continue;
                        }

                        if (!RO.wX(optionSetString) && !RO.sQ(label, optionSetString))
                        {
                            continue;
                        }

                        // CopyColumnInfo must come first. Its ColumnName (from SOURCECOLUMNNAME)
                        // and TableName are then replaced below, so swapping the order would
                        // change the output.
                        this.CopyColumnInfo(column, xmlStructure);

                        // CopyColumnInfo copied the tablename input. When that input is blank per
                        // RO.wX, TableName is written as an empty string.
                        if (RO.wX(tableName))
                        {
                            xmlStructure.WU("TableName", "");
                        }

                        xmlStructure.WU("OptionSetString", label);
                        xmlStructure.WU("OptionSetInt", value);
                        xmlStructure.WU("ColumnName", sourceColumnName);
                        // CX follows the full set of fields for one option, so a column with three
                        // matching option lines produces three output rows.
                        xmlStructure.CX();
                    }
                }
            }
        }

        /// <summary>
        /// Describes the procedure: inputs table and callerid, and any number of outputs.
        /// </summary>
        public string T()
        {
            CDB s = new CDB();
            s.mI("<rsb:info                     desc='Executes a stored procedure.'>");
            s.mI("<input name='table'           desc='The name of the table being used.' />");
            s.mI("<input name='callerid'        desc='Caller Id.' />");
            s.mI("<output name='*'              desc='Entities may be returned with many values.' />");
            s.mI("</rsb:info>");
            return s.ToString();
        }

        /// <summary>
        /// Rows reach columns only through this method. ReadOptionSets reads them after the UF call
        /// returns.
        /// </summary>
        public void jG(CIx y)
        {
            columns.Add(y);
        }

        /// <summary>
        /// Copies column metadata from a row into output fields of i. It reads upper-case keys such
        /// as ISREADONLY and SYSTEMDATATYPE from the row.
        /// </summary>
        private void CopyColumnInfo(CIx h, CvN i)
        {
            i.WU("TableName", i.CC("tablename"));
            i.WU("IsReadOnly", h.Cn("ISREADONLY"));
            i.WU("DisplayName", h.Cn("crmdisplayname"));
            i.WU("Description", h.Cn("Description"));
            i.WU("DataType", h.Cn("SYSTEMDATATYPE"));
            i.WU("ColumnName", h.Cn("SOURCECOLUMNNAME"));
            i.WU("DataSourceDataType", h.Cn("DATASOURCEDATATYPE"));
        }

        /// <summary>
        /// Shared by jG, which fills it, and ReadOptionSets, which clears and reads it. A single
        /// instance therefore handles one listing at a time.
        /// </summary>
        private CPx columns = new CPx();
    }

    // spCrmVersion
    internal class HCw : HOU, CJ
    {
        /// <summary>
        /// Describes the procedure as returning one STSUrl output.
        /// </summary>
        public string T()
        {
            CDB s = new CDB();
            s.mI("<rsb:info title='GetSTSUrl'  description='Set GetSTSUrl of CRM Online or 2011 IDF.'>");
            s.mI("<output name='STSUrl'        desc='STSURL for the CRM instance.'/>");
            s.mI("</rsb:info>");
            return s.ToString();
        }

        /// <summary>
        /// Writes one output row whose STSUrl is p.O, after p.h has run with the input, this.R and
        /// bni.Vz(). Unlike the other procedures here, it has no lock calls and no expired-token
        /// retry.
        /// </summary>
        public void a(CvN xmlStructure)
        {
            P(xmlStructure);
            HCs p = new HCs();
            p.h(xmlStructure, this.R, bni.Vz());
            xmlStructure.WU("STSUrl", p.O);
            xmlStructure.CX();
        }
    }

    // spEntity
    internal class HCa : HOU, CJ, Gy
    {
        /// <summary>
        /// Describes the procedure: a required table input and any number of outputs.
        /// </summary>
        public string T()
        {
            CDB s = new CDB();
            s.mI("<rsb:info                     desc='Executes a stored procedure.'>");
            s.mI("<input name='table'           desc='The name of the table.' required='true' />");
            s.mI("<output name='*'              desc='Entities may be returned with many values.' />");
            s.mI("</rsb:info>");
            return s.ToString();
        }

        /// <summary>
        /// Reads four connection flags with the defaults shown. When normalizeschema is true,
        /// getLookupFields is forced to false, so lookup, owner and customer name columns are
        /// dropped. ListColumns runs first with renew false. After an expired-token JI it runs
        /// again with renew true, and any other JI becomes a CoreException.
        /// </summary>
        public void a(CvN xmlStructure)
        {
            P(xmlStructure);
            this.useDisplayNames = RO.K(bnc.GetConnectionProperty("usedisplaynames"), false);
            this.useSimpleNames = RO.K(bnc.GetConnectionProperty("usesimplenames"), false);
            this.getLookupFields = RO.K(bnc.GetConnectionProperty("getlookupfields"), true);
            this.normalizeSchema = RO.K(bnc.GetConnectionProperty("normalizeschema"), false);

            if (this.normalizeSchema)
            {
                this.getLookupFields = false;
            }

            try
            {
                this.ListColumns(xmlStructure, bni, false);
            }
            catch (JI x)
            {
                if (RO.sQ(x.r(), "The security context token is expired or is not valid"))
                {
                    bnc.SetConnectionProperty("_expiredtime", "");
                    this.ListColumns(xmlStructure, bni, true);
                }
                else
                {
                    throw HRQ.A("CoreException", RO.fM(x));
                }
            }
        }

        /// <summary>
        /// Works in three phases. First it runs HCm to resolve the requested table to an entity
        /// set. Then it fetches attribute rows under the HOU.T lock. Finally it turns each row into
        /// an HOy, sorts the results and emits one output row per column through bnb. Both fetches
        /// feed rows through jG into rows, which is why rows is cleared before each one.
        /// </summary>
        private void ListColumns(CvN xmlStructure, HOs xmlMessage, bool renew)
        {
            rows.Clear();
            this.R.Wl("tablename", xmlStructure.CC("Table"));
            ((Cvw)xmlStructure).UF(new HCm(), this.R, this);

            // The first table row whose tablename equals the Table input, ignoring case, supplies
            // entityset from its internaltablename. For example, input "Account" matches a row
            // named "account".
            for (int n = 0; n < rows.f(); n++)
            {
                CIx table = (CIx)rows.w(n);

                if (table.Cn("tablename").ToLower().Equals(xmlStructure.CC("Table").ToLower()))
                {
                    this.R.Wl("entityset", m.b(table.Cn("internaltablename")));
                    break;
                }
            }

            // If no row matched, or the matched internaltablename came back blank per RO.wX, the
            // Table input itself is passed through m.b.
            if (RO.wX(this.R.Cn("entityset")))
            {
                this.R.Wl("entityset", m.b(xmlStructure.CC("table")));
            }

            // These are exact, case-sensitive tests. They turn off normal key handling below and
            // add a synthetic composite Id column.
            bool isListMember = this.R.Cn("entityset").Equals("listmember");
            bool isCampaignItem = this.R.Cn("entityset").Equals("campaignitem");
            // Table rows from HCm must not mix with the attribute rows collected next.
            rows.Clear();

            // Only the attribute fetch is locked. The HCm lookup above runs outside HOU.T.Q and
            // HOU.T.t.
            try
            {
                HOU.T.Q();

                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", this.R.Cn("connectionid"));
                }

                // renew is false on the first call and true only on the retry after an expired
                // token.
                this.O(renew);
                ((Cvw)xmlStructure).UF(xmlMessage.mB(), this.R, this);
            }
            finally
            {
                HOU.T.t();

                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", this.R.Cn("connectionid"));
                }
            }

            CPx columns = new CPx();

            for (int i = 0; i < rows.f(); i++)
            {
                // The HOy fields map to outputs as follows: W to crmdisplayname, x to ColumnName,
                // E to InternalColumnName, k to SystemDataType, d to DataSourceDataType, y to
                // Description, n to IsReadOnly, and o to both IsOwnedByDB and IsKey. A, P, V and m
                // become ColumnSize, Scale, Values and SourceColumnName. R marks a pseudo column.
                HOy column = new HOy();
                CIx row = (CIx)rows.t(i);
                string type = row.Cn("type");
                string name = RO.wL(row.Cn("displayname"));

                // When getLookupFields is false, lookup, owner and customer rows whose name ends
                // in "name" are dropped, as tested with CDy.b on type.
                if (!this.getLookupFields && (CDy.b(type, "lookup") || CDy.b(type, "owner") || CDy.b(type, "customer")) && name.EndsWith("name"))
                {
                    continue;
                }

                column.W = row.Cn(HJO.OI);
                column.o = "false";
                string mappingAttribute = row.Cn("mappingattribute");

                // Rows without a mappingattribute are ordinary attributes. Rows with one become
                // pseudo columns in the else branch.
                if (RO.wX(mappingAttribute))
                {
                    // Key rows become key columns, except for listmember and campaignitem, which
                    // get a synthetic Id instead. With NormalizeId (true unless set otherwise),
                    // both the output and internal names become "Id".
                    if (row.Cn("key").ToLower().Equals("true") && !isListMember && !isCampaignItem)
                    {
                        if (RO.K(bnc.GetConnectionProperty("NormalizeId"), true))
                        {
                            name = "Id";
                            column.E = "Id";
                        }

                        column.o = "true";
                        column.n = "false";
                    }
                    else if (type.Equals("Uniqueidentifier") || type.Equals("Lookup") || type.Equals("Customer"))
                    {
                        column.n = "false";
                        column.S = "true";
                    }
                    else if (type.Equals("Status") || type.Equals("State"))
                    {
                        column.n = "false";
                    }
                    else
                    {
                        column.n = row.Cn("readonly");
                    }

                    // usesimplenames chooses between RO.wd and RO.wq for the output name. The same
                    // choice is made in the pseudo-column branch and in HCm.
                    if (this.useSimpleNames)
                    {
                        column.x = RO.wd(name);
                    }
                    else
                    {
                        column.x = RO.wq(name);
                    }

                    column.m = row.Cn("datasourcecolumnname");

                    // A normalized key keeps "Id" here. Every other column takes its internalname.
                    if (RO.wX(column.E))
                    {
                        column.E = row.Cn("internalname");
                    }

                    column.k = d(type);
                    column.d = type;
                    column.y = row.Cn("description");
                    column.j = row.Cn("referencename");
                    column.V = row.Cn("values");
                    column.P = row.Cn("scale");

                    // Numeric types take ColumnSize from precision, and Scale defaults to "2" when
                    // blank. For example, a Money row with an empty scale is emitted with Scale
                    // "2".
                    if (type.Equals("Money") || type.Equals("Decimal") || type.Equals("Float") || type.Equals("Integer") || type.Equals("Double") || type.Equals("BigInt"))
                    {
                        column.A = row.Cn("precision");

                        if (RO.wX(column.P))
                        {
                            column.P = "2";
                        }
                    }
                    else if (type.Equals("Picklist") || type.Equals("Status") || type.Equals("State"))
                    {
                        column.S = "true";
                    }
                    else if ((type.Equals("Lookup") || type.Equals("Owner") || type.Equals("Customer")) && column.x.EndsWith("_Name"))
                    {
                        column.A = "255";
                    }
                    else if (!RO.wX(row.Cn("size")))
                    {
                        column.A = row.Cn("size");
                    }

                    column.t = row.Cn(HJO.Ok);

                    // f is filled only for datetime columns. It is later compared with
                    // "TimeZoneIndependent" to emit useIndependentTime.
                    if (RO.sQ(type, "datetime"))
                    {
                        column.f = row.Cn(HJO.LU);
                    }
                }
                else
                {
                    // Pseudo columns are never keys. IsReadOnly is "False", S and R are "True",
                    // and the mapping attribute becomes both MappingAttribute and
                    // SourceColumnName.
                    column.o = "false";
                    column.n = "False";
                    column.S = "True";
                    column.R = "True";
                    column.d = row.Cn("type");
                    column.V = row.Cn("values");
                    column.y = row.Cn("description");
                    column.k = d(column.d);

                    if (this.useSimpleNames)
                    {
                        column.x = RO.wd(name);
                    }
                    else
                    {
                        column.x = RO.wq(name);
                    }

                    if (RO.wX(column.E))
                    {
                        column.E = row.Cn("internalname");
                    }

                    column.G = mappingAttribute;
                    column.m = mappingAttribute;
                }

                columns.c(column);
            }

            // After sorting, key columns come first, then the rest by name.
            columns = this.SortColumns(columns);

            // The synthetic Id goes to index 0, ahead of the sorted keys. It stands for the pair
            // of listid and entityid, typed Lookup,Lookup.
            if (isListMember)
            {
                HOy idColumn = new HOy();
                idColumn.o = "true";
                idColumn.x = "Id";
                idColumn.k = "string";
                idColumn.d = "Uniqueidentifier";
                idColumn.E = "id";
                idColumn.m = "listmemberid";
                idColumn.j = "id";
                idColumn.c = "listid,entityid";
                idColumn.U = "Lookup,Lookup";
                idColumn.y = "This is the combined primary key. The format is listid#id|entityid#id. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
                idColumn.n = "true";
                idColumn.A = "114";
                columns.i(idColumn, 0);
            }

            // Same as the listmember case, but it pairs campaignid with entityid, typed
            // Lookup,string.
            if (isCampaignItem)
            {
                HOy idColumn = new HOy();
                idColumn.o = "true";
                idColumn.x = "Id";
                idColumn.k = "string";
                idColumn.d = "Uniqueidentifier";
                idColumn.m = "campaignitemid";
                idColumn.E = "id";
                idColumn.j = "id";
                idColumn.c = "campaignid,entityid";
                idColumn.U = "Lookup,string";
                idColumn.y = "This is the combined primary key. The format is campaignid#id|entityid. For instance, \"A6BFB396-25C8-E211-B712-000C29CEC65F|0C5BA23B-EDDE-E211-9C53-000C29CE15AD\"";
                idColumn.n = "true";
                idColumn.A = "114";
                columns.i(idColumn, 0);
            }

            string pseudoColumns = bnc.GetConnectionProperty("pseudocolumns");

            for (int i = 0; i < columns.f(); i++)
            {
                HOy column = (HOy)columns.t(i);

                // These columns get the same ColumnSize, "114", as the synthetic Id.
                if (isCampaignItem && RO.sQ(column.m, "campaignid"))
                {
                    column.A = "114";
                }
                else if (isListMember && RO.sQ(column.m, "listid"))
                {
                    column.A = "114";
                }

                // Pseudo columns are emitted only when the pseudocolumns property matches "*=*" by
                // RO.sQ.
                if ((RO.wX(pseudoColumns) || !RO.sQ(pseudoColumns, "*=*")) && RO.K(column.R, false))
                {
                    continue;
                }

                // Null string fields are written as "". crmdisplayname and referenceName are
                // passed as they are.
                bnb.WU("ColumnName", column.x == null ? "" : column.x);
                bnb.WU("InternalColumnName", column.E == null ? "" : column.E);
                bnb.WU("SystemDataType", column.k == null ? "" : column.k);
                bnb.WU("DataSourceDataType", column.d == null ? "" : column.d);
                bnb.WU("Description", column.y == null ? "" : column.y);
                bnb.WU("IsReadOnly", column.n == null ? "" : column.n);
                bnb.WU("IsOwnedByDB", column.o == null ? "" : column.o);

                // A column reports IsDbGenerated "true" when it is a key, has S set, or is
                // read-only.
                if (RO.K(column.o, false) || RO.K(column.S, false) || RO.K(column.n, false))
                {
                    bnb.WU("IsDbGenerated", "true");
                }
                else
                {
                    bnb.WU("IsDbGenerated", "False");
                }

                if (RO.K(column.R, false))
                {
                    bnb.WU("IsPseudoColumn", "True");
                }
                else
                {
                    bnb.WU("IsPseudoColumn", "False");
                }

                bnb.WU("crmdisplayname", column.W);
                bnb.WU("referenceTo", RO.wX(column.t) ? "" : column.t);
                bnb.WU("Values", column.V == null ? "" : column.V);
                bnb.WU("Scale", column.P == null ? "" : column.P);
                bnb.WU("ColumnSize", column.A == null ? "" : column.A);
                bnb.WU("IsKey", column.o == null ? "" : column.o);
                bnb.WU("referenceName", column.j);
                bnb.WU("extraCombineKey", column.c == null ? "" : column.c);
                bnb.WU("extraCombineType", column.U == null ? "" : column.U);
                bnb.WU("SourceColumnName", column.m == null ? "" : column.m);

                // Key columns always report IS_NULLABLE "False".
                if (RO.K(column.o, false) || RO.sQ(column.b, "false"))
                {
                    bnb.WU("IS_NULLABLE", "False");
                }
                else
                {
                    bnb.WU("IS_NULLABLE", "True");
                }

                if (!RO.wX(column.G))
                {
                    bnb.WU("MappingAttribute", column.G);
                }

                if (!RO.wX(column.f) && RO.sQ(column.f, "TimeZoneIndependent"))
                {
                    bnb.WU("useIndependentTime", "True");
                }

                bnb.CX();
            }

            // With pseudocolumns exactly "*=*", a CallerId row is added after all real columns.
            if (pseudoColumns != null && pseudoColumns.Equals("*=*"))
            {
                bnb.WU("ColumnName", "CallerId");
                bnb.WU("InternalColumnName", "CallerId");
                bnb.WU("OriginalName", "CallerId");
                bnb.WU("IsKey", "false");
                bnb.WU("SystemDataType", "String");
                bnb.WU("DataSourceDataType", "String");
                bnb.WU("IsReadOnly", "false");
                bnb.WU("Normalized", "false");
                bnb.WU("Description", "Set the Caller Id to impersonate another user when making calls to Dynamics CRM. The specified user must have sufficient security privileges to make the request.");
                bnb.WU("IS_NULLABLE", "true");
                bnb.WD("CallerId", "CallerId");
            }
        }

        /// <summary>
        /// Insertion-sorts non-key columns by x into sorted and key columns into keys, then places
        /// keys in front, keeping their order. For example, keys B, A and others d, c produce A, B,
        /// c, d. string.CompareTo uses the current culture's ordering.
        /// </summary>
        private CPx SortColumns(CPx columns)
        {
            CPx sorted = new CPx();
            CPx keys = new CPx();

            for (int n = 0; n < columns.f(); n++)
            {
                HOy column = (HOy)columns.t(n);

                // Every HOy built in ListColumns sets o to "true" or "false" before this call, and
                // the synthetic Id columns are added afterwards.
                if (column.o.Equals("true"))
                {
                    if (keys.u())
                    {
                        keys.Add(column);
                    }
                    else
                    {
                        bool inserted = false;

                        for (int r = 0; r < keys.f(); r++)
                        {
                            HOy other = (HOy)keys.w(r);

                            // The test is strictly less than, so equal names stay in arrival
                            // order.
                            if (column.x.CompareTo(other.x) < 0)
                            {
                                keys.i(column, r);
                                inserted = true;
                                break;
                            }
                        }

                        if (!inserted)
                        {
                            keys.Add(column);
                        }
                    }
                }
                else
                {
                    bool inserted = false;

                    for (int r = 0; r < sorted.f(); r++)
                    {
                        HOy other = (HOy)sorted.t(r);

                        if (column.x.CompareTo(other.x) < 0)
                        {
                            sorted.i(column, r);
                            inserted = true;
                            break;
                        }
                    }

                    if (!inserted)
                    {
                        sorted.Add(column);
                    }
                }
            }

            // Key i is inserted at index i. With keys [A, B] and sorted [c, d], the list becomes
            // [A, c, d] and then [A, B, c, d].
            for (int i = 0; i < keys.f(); i++)
            {
                sorted.i(keys.w(i), i);
            }

            return sorted;
        }

        /// <summary>
        /// Rows whose key value is "true" in any case are inserted at index 0. Later key rows
        /// therefore come before earlier ones: K1 then K2 gives [K2, K1, ...]. ListColumns reads
        /// rows in this order.
        /// </summary>
        public void jG(CIx y)
        {
            if (y.Cn("key") != null && y.Cn("key").ToLower().Equals("true"))
            {
                rows.i(y, 0);
            }
            else
            {
                rows.Add(y);
            }
        }

        /// <summary>
        /// Filled only by jG and cleared by ListColumns before each UF run.
        /// </summary>
        protected internal CPx rows = new CPx();
        private bool useDisplayNames = false;
        private bool useSimpleNames = false;
        private bool getLookupFields = true;
        private bool normalizeSchema = false;
    }

    // spTable
    internal class HCm : HOU, CJ, Gy
    {
        private bool useDisplayNames;
        private bool useSimpleNames;

        /// <summary>
        /// Same lock, log and retry pattern as HCN.a, with ReadTables as the work.
        /// </summary>
        public void a(CvN xmlStructure)
        {
            P(xmlStructure);

            try
            {
                try
                {
                    HOU.T.Q();

                    if (!RO.wX(bnh))
                    {
                        Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", this.R.Cn("connectionid"));
                    }

                    this.e();
                    this.ReadTables(xmlStructure, bni);
                }
                catch (JI x)
                {
                    if (RO.sQ(x.r(), "The security context token is expired or is not valid"))
                    {
                        bnc.SetConnectionProperty("_expiredtime", "");
                        this.O(true);
                        this.ReadTables(xmlStructure, bni);
                    }
                    else
                    {
                        throw HRQ.A("CoreException", RO.fM(x));
                    }
                }
            }
            finally
            {
                HOU.T.t();

                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", this.R.Cn("connectionid"));
                }
            }
        }

        /// <summary>
        /// Reloads the name flags on every run and lowercases tables so jG can compare it with
        /// lowercased names.
        /// </summary>
        private void ReadTables(CvN xmlStructure, HOs xmlMessage)
        {
            useDisplayNames = RO.K(bnc.GetConnectionProperty("usedisplaynames"), false);
            useSimpleNames = RO.K(bnc.GetConnectionProperty("usesimplenames"), false);
            tables = bnc.GetConnectionProperty("tables");

            if (tables != null)
            {
                tables = tables.ToLower();
            }

            ((Cvw)xmlStructure).UF(xmlMessage.mn(), this.R, this);
        }

        public string T()
        {
            CDB s = new CDB();
            s.mI("<rsb:info                     desc='Executes a stored procedure.'>");
            s.mI("<input name='*'               desc='Inputs may vary for various operations.' />");
            s.mI("<output name='tablename'           desc='Displayed table name.' />");
            s.mI("<output name='internaltablename'   desc='Internal table name.' />");
            s.mI("<output name='logicalname'   desc='Logical table name.' />");
            s.mI("<output name='schemaname'   desc='Schema table name.' />");
            s.mI("<output name='basetemplate'        desc='Base template for the table.' />");
            s.mI("</rsb:info>");
            return s.ToString();
        }

        /// <summary>
        /// Builds one output row per table. The name is the displayname when usedisplaynames is on
        /// and RO.wX is false for it; otherwise it is the entityset. Repeated names get a count
        /// suffix: the first "account" stays "account", the second becomes "account2" and the third
        /// "account3".
        /// </summary>
        public void jG(CIx y)
        {
            string c = y.Cn("displayname");

            if (RO.wX(c) || !useDisplayNames)
            {
                c = y.Cn("entityset");
            }

            // Counts are keyed by the base name and taken before RO.wd or RO.wq. Rows later
            // rejected by the tables filter still raise the count.
            if (nameCounts.ContainsKey(c))
            {
                string a1 = c;
                int key = (int)nameCounts.A(a1);
                key++;
                c += key;
                nameCounts.i(a1);
                nameCounts.h(a1, key);
            }
            else
            {
                nameCounts.h(c, 1);
            }

            if (useSimpleNames)
            {
                c = RO.wd(c);
            }
            else
            {
                c = RO.wq(c);
            }

            bnb.WU("tablename", c);
            bnb.WU("internaltablename", y.Cn("entityset"));
            bnb.WU("logicalname", y.Cn("logicalname"));
            bnb.WU("schemaname", y.Cn("schemaname"));

            // The row is emitted when RO.wX holds for tables, or when the lowercased final name
            // occurs anywhere in the tables text as a substring.
            if (RO.wX(tables) || tables.Contains(c.ToLower()))
            {
                bnb.CX();
            }
        }

        /// <summary>
        /// Persists for the instance's lifetime. ReadTables does not reset it.
        /// </summary>
        private CDR nameCounts = new CDR();
        private string tables = "";
    }

    // spSetState
    internal class HCx : HOU, CJ, Gy
    {
        /// <summary>
        /// Collects result rows from jG. SetState clears it before each run.
        /// </summary>
        internal CPx results;

        public HCx()
        {
            results = new CPx();
        }

        public string T()
        {
            CDB s = new CDB();
            s.mI("<rsb:info title='SetState'  description='Set state of entity.'>");
            s.mI("<input name='Table'         desc='The name of the table.' required='true' />");
            s.mI("<input name='Id'            desc='Name of the item being passed in.' required='true' />");
            s.mI("<input name='StateCode'     desc='StateCode.' />");
            s.mI("<input name='StatusCode'    desc='StatusCode.'/>");
            s.mI("<output name='Success'      desc='This field is true if the object was created, false otherwise.'/>");
            s.mI("</rsb:info>");
            return s.ToString();
        }

        /// <summary>
        /// Same lock, log and retry pattern as HCN.a, with SetState as the work.
        /// </summary>
        public void a(CvN xmlStructure)
        {
            P(xmlStructure);

            try
            {
                try
                {
                    HOU.T.Q();

                    if (!RO.wX(bnh))
                    {
                        Ha.K(bnh).m(2, "[Connection: {0}] Acquired read lock", this.R.Cn("connectionid"));
                    }

                    this.e();
                    this.SetState(xmlStructure, bni);
                }
                catch (JI x)
                {
                    if (RO.sQ(x.r(), "The security context token is expired or is not valid"))
                    {
                        bnc.SetConnectionProperty("_expiredtime", "");
                        this.O(true);
                        this.SetState(xmlStructure, bni);
                    }
                    else
                    {
                        throw HRQ.A("CoreException", RO.fM(x));
                    }
                }
            }
            finally
            {
                HOU.T.t();

                if (!RO.wX(bnh))
                {
                    Ha.K(bnh).m(2, "[Connection: {0}] Released read lock", this.R.Cn("connectionid"));
                }
            }
        }

        public void jG(CIx y)
        {
            results.Add(y);
        }

        /// <summary>
        /// Converts the StateCode and StatusCode inputs using the Values lists of the table's
        /// statecode and statuscode columns. It then runs VF with Id, table, state and status
        /// stored in this.R under HJO keys, and emits a success row for each result.
        /// </summary>
        private void SetState(CvN xmlStructure, HOs xmlMessage)
        {
            string id = xmlStructure.CC("Id");
            string stateCode = xmlStructure.CC("statecode");
            string statusCode = xmlStructure.CC("statuscode");
            string table = m.b(xmlStructure.CC("Table"));

            try
            {
                string schema = bnc.GetSchemaName();
                string catalog = bnc.GetCatalogName();
                // Column metadata comes from UJ.B for the connection's catalog, schema and the m.b
                // table name.
                Ix tableColumns = new Ix(UJ.B(bnc, catalog, schema, table));

                string stateValues = "";
                string statusValues = "";

                for (int i = 0; i < tableColumns.K(); i++)
                {
                    EvdeFen.Sql.ColumnInfo column = tableColumns.P(i);
                    string internalName = column.GetExtraInfo("internalcolumnname");

                    if (RO.sQ(internalName, "statecode"))
                    {
                        stateValues = column.GetExtraInfo("Values");
                    }
                    else if (RO.sQ(internalName, "statuscode"))
                    {
                        statusValues = column.GetExtraInfo("Values");
                    }

                    // Scanning stops once both Values lists are non-blank per RO.wX.
                    if (!RO.wX(stateValues) && !RO.wX(statusValues))
                    {
                        break;
                    }
                }

                // A code is converted through HOU.Y only when RO.ww is false for it. A blank
                // result stops the call with a CoreException before anything is sent.
                if (!RO.ww(stateCode))
                {
                    stateCode = HOU.Y("StateCode", "state", stateCode, stateValues, null);

                    if (RO.wX(stateCode))
                    {
                        throw HRQ.A("CoreException", "Can't get state values.");
                    }
                }

                if (!RO.ww(statusCode))
                {
                    statusCode = HOU.Y("StatusCode", "status", statusCode, statusValues, null);

                    if (RO.wX(statusCode))
                    {
                        throw HRQ.A("CoreException", "Can't get status values.");
                    }
                }

                this.R.Wl(HJO.LL, id);
                this.R.Wl(HJO.I, table);
                this.R.Wl(HJO.OA, stateCode);
                this.R.Wl(HJO.OV, statusCode);
            }
            catch (JI)
            {
                throw;
            }
            catch (Exception x)
            {
                throw HRQ.A("CoreException", x.Message);
            }

            results.Clear();
            ((Cvw)xmlStructure).UF(xmlMessage.VF(), this.R, this);

            // Each successful result emits success "true" and its Id. The first failed result
            // throws a JI with that result's errormessage, and rows already emitted stay emitted.
            for (int i = 0; i < results.f(); i++)
            {
                CIx result = (CIx)results.w(i);

                if (RO.K(result.Cn("success"), false))
                {
                    bnb.WU("success", "true");
                    bnb.WU("Id", result.Cn("Id"));
                    bnb.CX();
                }
                else
                {
                    throw new JI("CoreException", result.Cn("errormessage"));
                }
            }
        }
    }

    /// <summary>
    /// Static helpers that read the version and deployment settings from a connection.
    /// </summary>
    internal class HCt
    {
        /// <summary>
        /// Reads the HCO.F property, defaulting to "CRM2011+" via RO.ss, and lowercases it with
        /// spaces removed. It then tries each name in order with CDy.b, and the first match wins.
        /// CRM4.0 gives ND, the online names give z, and the 2011 to 2015 names, with or without
        /// IFD, give ME. Anything else throws a CoreException.
        /// </summary>
        public static HOx P(EvdeFen.Sql.IDataConnection b)
        {
            string c = RO.ss(b.GetConnectionProperty(HCO.F), "CRM2011+");
            c = c.ToLower().Replace(" ", "");

            if (CDy.b(c, "CRM4.0"))
            {
                return HOx.ND;
            }
            else if (CDy.b(c, "CRM2011+"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRMOnline"))
            {
                return HOx.z;
            }
            else if (CDy.b(c, "CRMOnlineOffice365"))
            {
                return HOx.z;
            }
            else if (CDy.b(c, "CRM2011"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRM2013"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRM2015"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRM2011IFD"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRM2013IFD"))
            {
                return HOx.ME;
            }
            else if (CDy.b(c, "CRM2015IFD"))
            {
                return HOx.ME;
            }
            else
            {
                throw HRQ.A("CoreException", "Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 2011+, CRM Online.");
            }
        }

        /// <summary>
        /// Returns true only for the three IFD version names, using the same normalization as P.
        /// </summary>
        public static bool i(EvdeFen.Sql.IDataConnection b)
        {
            string c = RO.ss(b.GetConnectionProperty(HCO.F), "CRM2011+");
            c = c.ToLower().Replace(" ", "");

            if (CDy.b(c, "CRM2011IFD"))
            {
                return true;
            }
            else if (CDy.b(c, "CRM2013IFD"))
            {
                return true;
            }
            else if (CDy.b(c, "CRM2015IFD"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// P picks the family. InternetFacingDeployment (default false), or an IFD version name,
        /// selects HOK over HOQ for ME. HCO.U and HCO.M are passed to each constructor. Because P
        /// returns only ND, ME or z or throws, and ND throws "Unsupported Version" here, every path
        /// returns a new object or throws.
        /// </summary>
        public static HOs Q(vR d)
        {
            HOx c = P(d);
            bool e = d.g("InternetFacingDeployment", false);

            if (!e)
            {
                e = i(d);
            }

            string f = d.GetConnectionProperty(HCO.U);
            string g = d.GetConnectionProperty(HCO.M);
            HOs b = null;
            HOx h = c;

            switch (h)
            {
                case HOx.ND:
                    throw new JI("CoreException", "Unsupported Version");
                case HOx.ME:

                    if (e)
                    {
                        b = new HOK(f, g);
                    }
                    else
                    {
                        b = new HOQ(f, g);
                    }

                    break;
                case HOx.z:
                    b = new HOB(f, g);
                    break;
            }

            return b;
        }
    }
}
