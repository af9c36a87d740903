using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace brabetix
{
    /// <summary>Versions and sign-in kinds of the service (HCt.P).</summary>
    internal enum HOx
    {
        ND,
        ME,
        z,
        ACTIVE_DIRECTORY_FEDERATION_SERVICES_SAML,
        AADISOLATED
    }

    /// <summary>The columns of one table: y has, w/P the column, Uq a column's extra value, K count, Pi read-only, PG key, PS listed by *, Q name.</summary>
    internal sealed class Ix
    {
        private readonly ColumnInfo[] columns;
        /// <summary>
        /// A null array reads as no columns.
        /// </summary>
        public Ix(ColumnInfo[] columns) { this.columns = columns ?? new ColumnInfo[0]; }
        private int Find(string name)
        {
            for (int i = 0; i < columns.Length; i++)
                if (RO.sQ(columns[i].GetColumnName(), name)) return i;
            return -1;
        }
        public bool y(string name) { return Find(name) >= 0; }
        public ColumnInfo w(string name) { int i = Find(name); return i < 0 ? null : columns[i]; }
        public ColumnInfo P(int i) { return columns[i]; }
        public int K() { return columns.Length; }
        public string Q(int i) { return columns[i].GetColumnName(); }
        public string Uq(string name, string key) { ColumnInfo c = w(name); return c == null ? null : c.GetExtraInfo(key); }
        public string Uq(ColumnInfo column, string key) { return column == null ? null : column.GetExtraInfo(key); }
        public string Uq(int i, string key) { return columns[i].GetExtraInfo(key); }
        public bool Pi(string name) { ColumnInfo c = w(name); return c != null && c.GetIsReadonly(); }
        public bool PG(string name) { ColumnInfo c = w(name); return c != null && c.GetIsKey(); }
        public bool PS(int i) { return !columns[i].GetIsHidden(); }
    }

    /// <summary>The tables of the connection: K count, O the table, Uq a table's extra value.</summary>
    internal sealed class QU
    {
        private readonly TableInfo[] tables;
        public QU(TableInfo[] tables) { this.tables = tables ?? new TableInfo[0]; }
        public int K() { return tables.Length; }
        public TableInfo O(int i) { return tables[i]; }
        public string Uq(string name, string key)
        {
            foreach (TableInfo t in tables)
                if (RO.sQ(t.GetTableName(), name)) return t.GetExtraInfo(key);
            return null;
        }
    }

    /// <summary>Metadata helpers: B the columns of a table, b copies the connection's own settings into an option store.</summary>
    internal static class UJ
    {
        public static ColumnInfo[] B(IDataConnection connection, string catalog, string schema, string table)
        {
            return connection.GetColumns(catalog, schema, table);
        }
        public static void b(CIx settings, IDataConnection connection)
        {
            // Only keys the store has no value for are filled, so values set there beforehand win
            // over the connection's. Values that RO.wX rejects are not copied.
            foreach (string key in new string[] { "timeout", "logfile", "verbosity", "organizationname", "crmversion", "sslservercert", "proxyserver", "proxyport", "proxyuser", "proxypassword" })
            {
                string v = connection.GetConnectionProperty(key);
                if (!RO.wX(v) && settings.Cn(key) == null)
                    settings.Wl(key, v);
            }
        }
    }

    /// <summary>
    /// The result store of a connection (GetLastResult): M adds a row under a key, i reads the rows, P clears a key,
    /// f sets the columns of the last result.
    /// </summary>
    internal sealed class UU
    {
        /// <summary>
        /// Keys ignore case, so M under "Rows" and i under "rows" reach the same list.
        /// </summary>
        private readonly Hashtable rows = new Hashtable(StringComparer.OrdinalIgnoreCase);
        internal ColumnInfo[] columns;
        public void M(string key, CIx row)
        {
            ArrayList list = (ArrayList)rows[key];
            if (list == null) rows[key] = list = new ArrayList();
            // Stores row.Copy() rather than the caller's row.
            list.Add(row.Copy());
        }
        public CIx[] i(string key)
        {
            ArrayList list = (ArrayList)rows[key];
            // An unknown key gives an empty array, never null.
            return list == null ? new CIx[0] : (CIx[])list.ToArray(typeof(CIx));
        }
        public void P(string key) { rows.Remove(key); }
        public void f(ColumnInfo[] columns) { this.columns = columns; }
    }

    /// <summary>The connection properties of the provider, ten strings per property (name, description, type, values, ...).</summary>
    internal sealed class GH
    {
        internal readonly string[] values;
        public GH(string[] values) { this.values = values; }
    }

    /// <summary>
    /// Option values of one attribute read by the option-set parser (HFB): n the metadata type, S the attribute
    /// type, B the logical name, Q the display name, t the schema name, a the description, J the option labels and
    /// bow the value/label lines; e() closes the attribute.
    /// </summary>
    internal sealed class HRJ
    {
        public string n, S, B, Q, t, a;
        public CDB J = new CDB();
        public CDB bow = new CDB();
        /// <summary>Clears the values for the next attribute.</summary>
        public void e()
        {
            n = S = B = Q = t = a = null;
            // Fresh buffers are made rather than truncating the old ones, so a buffer taken before
            // e keeps its text.
            J = new CDB();
            bow = new CDB();
        }
    }

    /// <summary>Splits a query into the queries the service runs (HCF).</summary>
    internal interface Pa
    {
        SQLQuery[] UE(vR connection, SQLQuery query);
    }

    /// <summary>Element handler of the XML reader Hta (HFD).</summary>
    internal interface HI
    {
    }

    /// <summary>
    /// Query evaluation of a connection: jl walks a query statement and asks jz for each join, WT for each
    /// condition and WU for each column whether the service can run it; what it cannot run is noted by f(join)
    /// or a false answer, and the result tells whether the service runs the whole query.
    /// </summary>
    internal abstract class Pe : IQueryEvaluation, IQueryEvaluationResult
    {
        protected internal IDataConnection R;
        protected internal SQLQuery aou;
        private readonly List<SqlJoin> unpushed = new List<SqlJoin>();
        private bool partial;

        public IDataConnection GetConnection() { return R; }
        public void SetConnection(IDataConnection connection) { R = connection; }
        public IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            aou = query;
            // Anything but a query statement is answered with this as it stands, without a walk.
            SqlQueryStatement statement = query.GetQuery().GetStatement() as SqlQueryStatement;
            return statement == null ? this : jl(statement);
        }
        public SQLQuery GetExecutableQuery() { return aou; }
        /// <summary>
        /// The result is Partial when any join, condition or column check failed, or when any join
        /// was noted through f.
        /// </summary>
        public ResultInfo GetResultInfo() { return partial || unpushed.Count > 0 ? ResultInfo.Partial : ResultInfo.Full; }

        /// <summary>Notes a join the service does not run.</summary>
        protected internal void f(SqlJoin join) { unpushed.Add(join); }

        protected internal virtual IQueryEvaluationResult jl(SqlQueryStatement statement)
        {
            // Reset on each call, so a reused evaluation does not carry over a previous query's
            // answer.
            unpushed.Clear();
            partial = false;
            if (statement.GetJoins() != null)
                foreach (SqlJoin join in statement.GetJoins())
                    if (!jz(join)) partial = true;
            if (statement.GetCriteria() != null && !WT(statement.GetCriteria()))
                partial = true;
            if (statement.GetColumns() != null)
                foreach (SqlColumn column in statement.GetColumns())
                    if (!WU(column)) partial = true;
            return this;
        }
        /// <summary>
        /// By default everything runs on the service; subclasses override these to narrow it.
        /// </summary>
        protected internal virtual bool jz(SqlJoin join) { return true; }
        protected internal virtual bool WT(SqlExpression expression) { return true; }
        protected internal virtual bool WU(SqlExpression expression) { return true; }
    }

    /// <summary>Reads a bool value written as true/false, 1/0 or yes/no.</summary>
    internal static class Hzv
    {
        public static bool i(string value) { return RO.K(value, false); }
    }

    /// <summary>The rows and columns an operation gave.</summary>
    internal sealed class RowSet
    {
        internal readonly List<string> columns = new List<string>();
        internal readonly List<object[]> rows = new List<object[]>();
        /// <summary>
        /// -1 means no count. Execute sets it to the row count for everything but a SELECT or an
        /// EXEC.
        /// </summary>
        internal int affected = -1;

        internal void Add(CIx row)
        {
            for (int i = 0; i < row.Count; i++)
                if (!columns.Exists(c => RO.sQ(c, row.Name(i))) && row.Name(i) != null && !row.Name(i).Contains("@"))
                    columns.Add(row.Name(i));
            // Each row is sized to the columns known when it is added, so earlier rows can be
            // shorter: a row with a and b gives 2 values, and a later row adding c gives 3.
            object[] values = new object[columns.Count];
            for (int i = 0; i < columns.Count; i++)
                values[i] = row.Get(columns[i]);
            rows.Add(values);
        }
    }

    /// <summary>
    /// The inner connection: the connection properties (names ignoring case), the metadata the operations ask for
    /// (tables through the entity list operation, columns through the entity metadata operation, cached) and the
    /// engine that parses a command's SQL and runs the operation for it.
    /// </summary>
    internal class vR : IDataConnection, ILogger
    {
        private readonly Hashtable props = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private readonly Hashtable columnCache = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private TableInfo[] tableCache;
        private readonly UU results = new UU();
        private bool open;
        private readonly FunctionResolver resolver = new FunctionResolver();

        /// <summary>Functions of the connection, then the ones registered for every connection; none runs on the server.</summary>
        private sealed class FunctionResolver : IFunctionResolver
        {
            private readonly Dictionary<string, IFunction> own = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);
            public bool IsServerSideFunction(string tableName, SqlFormulaColumn column) { return false; }
            public IFunction ResolveFunction(SqlFormulaColumn column) { return GetRegisteredFunction(column.GetColumnName(), 0); }
            public IFunction GetRegisteredFunction(string name, int mode)
            {
                IFunction f;
                // A connection's own function shadows a registered one of the same name, ignoring
                // case. A null name goes straight to FunctionRegistry.
                return name != null && own.TryGetValue(name, out f) ? f : FunctionRegistry.GetFunction(name);
            }
            public void Register(IFunction function) { own[function.GetName()] = function; }
        }
        internal object logTarget;
        internal Action<object, string> log;
        internal int F = 0;
        internal static int ids = 0;

        public vR()
        {
            // Each connection gets its own number. The shared counter is incremented with
            // Interlocked, so connections made on different threads never get the same one. The
            // first connection gets "1".
            props["_userconnection"] = "" + System.Threading.Interlocked.Increment(ref ids);
        }

        public string b(string name) { return (string)props[name]; }
        public string GetConnectionProperty(string name) { return name == null ? null : (string)props[name]; }
        public void SetConnectionProperty(string name, string value) { props[name] = value; }
        /// <summary>
        /// Stores the value's text; a null value stays null.
        /// </summary>
        public void w(string name, object value) { props[name] = value == null ? null : Convert.ToString(value); }
        public bool g(string name, bool def) { return RO.K(GetConnectionProperty(name), def); }
        public int N(string name, int def) { return RO.x(GetConnectionProperty(name), def); }
        public bool e() { return open; }
        /// <summary>
        /// 60 is the fallback passed to RO.x when timeout gives nothing usable.
        /// </summary>
        public int Cn() { return RO.x(GetConnectionProperty("timeout"), 60); }
        public void P(object target) { logTarget = target; }
        public void t(int isolationLevel) { }
        public void CX() { }
        public void CC() { }
        public void Ce() { }
        public UU w() { return results; }

        public void Open()
        {
            // Open only checks the url and marks the connection open; nothing here contacts the
            // service.
            if (RO.wX(GetConnectionProperty("url")))
                throw new JI("CoreException", "The Url connection property is required.");
            open = true;
        }
        public void Close() { open = false; }

        public string GetCatalogName() { return "CData"; }
        public string GetSchemaName() { return "DynamicsCRM"; }

        /// <summary>The tables (entities), listed by the entity list operation of the connection's service.</summary>
        public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
        {
            // The entity list is fetched once per connection and then kept. The catalog and schema
            // arguments play no part.
            if (tableCache == null)
            {
                List<TableInfo> list = new List<TableInfo>();
                foreach (CIx row in Run(new HCm(), null, null, new CIx()).rowsAsRecords)
                {
                    Hashtable extra = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < row.Count; i++) extra[row.Name(i)] = Convert.ToString(row.Value(i));
                    list.Add(new TableInfo(GetCatalogName(), GetSchemaName(), row.Cn("tablename"), "TABLE", null, row.Cn("description"), false, extra));
                }
                tableCache = list.ToArray();
            }
            if (RO.wX(tableName)) return tableCache;
            // A name filters the cached list, so a lookup by name never calls the service again.
            return Array.FindAll(tableCache, t => RO.sQ(t.GetTableName(), tableName));
        }
        public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
        /// <summary>
        /// Catalog, schema and table arguments are ignored, and every table is listed.
        /// </summary>
        public QU E(string catalog, string schema, string table) { return new QU(GetTables(catalog, schema, null)); }

        /// <summary>The columns of an entity, read from its metadata through the entity metadata operation.</summary>
        public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
        {
            // A blank name gives no columns without a call, and nothing is cached for it.
            if (RO.wX(tableName)) return new ColumnInfo[0];
            ColumnInfo[] cached = (ColumnInfo[])columnCache[tableName];
            // The cache ignores case, so "Account" and "account" share one entry.
            if (cached != null) return cached;
            CIx input = new CIx();
            // The metadata operation gets the name lower-cased under HJO.I and as given under
            // table.
            input.Wl(HJO.I, tableName.ToLower());
            input.Wl("table", tableName);
            List<ColumnInfo> list = new List<ColumnInfo>();
            foreach (CIx row in RunVerb(bni => bni.mB(), input).rowsAsRecords)
            {
                Hashtable extra = new Hashtable(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < row.Count; i++) extra[row.Name(i)] = Convert.ToString(row.Value(i));
                string name = row.Cn(HJO.Of);
                // Rows without a name are skipped. Because list.Count is taken before each add,
                // ordinals stay 0, 1, 2 and so on with no gaps.
                if (RO.wX(name)) continue;
                extra["internalcolumnname"] = name;
                extra["sourcecolumnname"] = RO.ss(row.Cn("datasourcecolumnname"), name);
                extra["datasourcedatatype"] = row.Cn(HJO.On);
                extra["MappingAttribute"] = row.Cn("mappingattribute");
                string type = TypeName(row.Cn(HJO.On));
                // A key column gets false for both flags derived from key, whatever HJO.Ob holds.
                bool key = RO.K(row.Cn(HJO.Oe), false);
                list.Add(new ColumnInfo(list.Count, name, GetCatalogName(), GetSchemaName(), tableName, name,
                    DbTypeOf(type), RO.x(row.Cn(HJO.OQ), 0), RO.x(row.Cn(HJO.OQ), 0), RO.x(row.Cn(HJO.Oh), 0), type,
                    false, false, false, !key, RO.K(row.Cn(HJO.Ob), false) && !key, key, false, row.Cn(HJO.Om), row.Cn(HJO.Ok), extra));
            }
            cached = list.ToArray();
            columnCache[tableName] = cached;
            return cached;
        }

        /// <summary>The columns of every table a statement names, by lower-case table name.</summary>
        public CCa<string, Ix> w(SqlStatement statement)
        {
            CCa<string, Ix> map = new CCa<string, Ix>();
            List<SqlTable> tables = new List<SqlTable>();
            if (statement != null && statement.GetTable() != null) tables.Add(statement.GetTable());
            SqlQueryStatement query = statement as SqlQueryStatement;
            if (query != null && query.GetJoins() != null)
                foreach (SqlJoin join in query.GetJoins()) if (join.GetTable() != null) tables.Add(join.GetTable());
            foreach (SqlTable table in tables)
                if (!table.IsNestedQueryTable() && !RO.wX(table.GetName()))
                {
                    Ix columns = new Ix(GetColumns(GetCatalogName(), GetSchemaName(), table.GetName()));
                    // Keys are lower-cased, so a table joined to itself is stored once.
                    map.M(table.GetName().ToLower(), columns);
                }
            return map;
        }

        /// <summary>The provider type of a service attribute type (HOU.d); types it does not know read as string.</summary>
        private static string TypeName(string crmType)
        {
            // A blank type, or one that HOU.d rejects with JI, becomes string. One unknown
            // attribute type therefore does not fail the whole column list.
            try { return RO.wX(crmType) ? "string" : new HOU().d(crmType); }
            catch (JI) { return "string"; }
        }

        private static int DbTypeOf(string type)
        {
            switch (type)
            {
                case "long": return (int)DbType.Int64;
                case "int": return (int)DbType.Int32;
                case "decimal": return (int)DbType.Decimal;
                case "double": return (int)DbType.Double;
                case "bool": return (int)DbType.Boolean;
                case "datetime": return (int)DbType.DateTime;
                // Every other provider type, string included, maps to DbType.String.
                default: return (int)DbType.String;
            }
        }

        public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
        {
            List<SpInfo> list = new List<SpInfo>();
            foreach (string name in Procedures.Keys)
                if (RO.wX(procedureName) || RO.sQ(name, procedureName))
                    list.Add(new SpInfo(GetCatalogName(), GetSchemaName(), name, 0, null, null));
            return list.ToArray();
        }
        public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }
        public void RegisterFunction(IFunction function) { resolver.Register(function); }
        public IFunction ResolveFunction(string name) { return resolver.GetRegisteredFunction(name, 0); }
        public IFunctionResolver GetFunctionResolver() { return resolver; }
        public ILogger GetLogger() { return this; }
        public void Log(int level, string category, string message) { if (log != null) log(logTarget, message); }
        public void Log(int level, string category, string message, string[] arguments) { Log(level, category, RO.so(message, arguments)); }

        /// <summary>The stored procedures the operations offer, by name.</summary>
        internal static readonly Dictionary<string, Func<CJ>> Procedures = new Dictionary<string, Func<CJ>>(StringComparer.OrdinalIgnoreCase)
        {
            { "SetState", () => new HCx() },
            { "ExecuteWorkflow", () => new HCy() },
            { "GetSTSUrl", () => new HCw() },
            { "CloseConnection", () => new HOD() },
        };

        /// <summary>A result of Run: the row set and the rows as records.</summary>
        internal sealed class Result
        {
            internal readonly RowSet set = new RowSet();
            internal readonly List<CIx> rowsAsRecords = new List<CIx>();
        }

        /// <summary>
        /// Runs an operation in a context holding this connection, the parsed query and its parameters; or, with a
        /// verb picker, the verb of the connection's builder set.
        /// </summary>
        internal Result Run(CJ op, SqlParser query, QueryParameterCollection parameters, CIx input)
        {
            Result result = new Result();
            Hashtable objects = new Hashtable();
            objects["connection"] = this;
            objects["query"] = query;
            // Operations get an empty collection rather than null when no parameters are given.
            objects["parameters"] = parameters ?? new QueryParameterCollection();
            objects["behavior"] = 0;
            // Each row the operation writes goes to both the records and the row set.
            Cvw context = new Cvw(input ?? new CIx(), objects, row => { result.rowsAsRecords.Add(row); result.set.Add(row); });
            op.a(context);
            return result;
        }

        internal Result RunVerb(Func<HOs, CJ> pick, CIx settings)
        {
            // A builder verb runs behind a signed-in context: HOU.P sets up the settings and HOU.e signs in.
            MetadataCall call = new MetadataCall(pick);
            return Run(call, null, null, settings);
        }

        /// <summary>Runs a builder verb of the connection's service after the usual set-up and sign-in.</summary>
        private sealed class MetadataCall : HOU, CJ
        {
            private readonly Func<HOs, CJ> pick;
            internal MetadataCall(Func<HOs, CJ> pick) { this.pick = pick; }
            public string T() { return "<rsb:info desc='Runs a metadata request.'><input name='entityset' desc='The entity.'/></rsb:info>"; }
            public void a(CvN com)
            {
                // P(com) runs before the try, so if it throws, f is not called. Once inside the
                // try, f runs whether the sign-in or the verb throws.
                P(com);
                try
                {
                    P();
                    e();
                    ((Cvw)com).Wj(pick(bni), R);
                }
                finally
                {
                    f();
                }
            }
        }

        /// <summary>
        /// Runs a command's SQL: SELECT, INSERT, UPDATE and DELETE through their operations, EXEC through the
        /// operation of the named stored procedure (parameters name=value).
        /// </summary>
        internal RowSet Execute(string sql, QueryParameterCollection parameters)
        {
            // Matches EXEC or EXECUTE, an optional [name] and the rest as parameter text. For
            // example, EXEC [SetState] id='x', state=1 gives SetState and "id='x', state=1".
            Match exec = Regex.Match(sql ?? "", @"^\s*(EXEC|EXECUTE)\s+\[?(\w+)\]?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (exec.Success)
            {
                Func<CJ> create;
                if (!Procedures.TryGetValue(exec.Groups[2].Value, out create))
                    throw new JI("CoreException", "The stored procedure " + exec.Groups[2].Value + " is not supported.");
                CIx input = new CIx();
                // A value is either a quoted string with '' standing for a quote, or a run of text
                // up to the next comma or space.
                foreach (Match p in Regex.Matches(exec.Groups[3].Value, @"@?(\w+)\s*=\s*('(?:[^']|'')*'|[^,\s]+)"))
                {
                    string v = p.Groups[2].Value;
                    // Strips the outer quotes and unescapes, so 'O''Brien' becomes O'Brien.
                    if (v.StartsWith("'")) v = v.Substring(1, v.Length - 2).Replace("''", "'");
                    else if (v.StartsWith("@") && parameters != null)
                    {
                        string name = v.Substring(1);
                        v = null;
                        foreach (QueryParameter qp in parameters)
                            if (RO.sQ(qp.GetName().TrimStart('@', ':'), name)) v = qp.GetValueAsString();
                    }
                    input.Wl(p.Groups[1].Value, v);
                }
                // An EXEC returns the procedure's row set with affected left at -1.
                return Run(create(), null, parameters, input).set;
            }
            // Anything that is not an EXEC goes through the SQL parser.
            SqlParser parser = SqlParser.Parse(sql);
            if (parameters != null && parameters.Size() > 0)
                parser.BindParameters(parameters);
            SqlStatement statement = parser.GetStatement();
            if (statement == null)
                throw new JI("CoreException", parser.failedParseException != null ? parser.failedParseException.Message : "The statement could not be parsed.");
            if (statement is SqlUpdateStatement || statement is SqlUpsertStatement)
            {
                // An update is split by column kind (state/status, owner, the others); each part runs on its own.
                RowSet all = null;
                foreach (SQLQuery part in new HCF().UE(this, new SQLQuery(parser)))
                {
                    // Each part picks its operation by its own statement: HCP for an upsert, HCI
                    // for an update.
                    CJ partOp = part.GetQuery().GetStatement() is SqlUpsertStatement ? (CJ)new HCP() : new HCI();
                    Result done = Run(partOp, part.GetQuery(), parameters, new CIx());
                    // Rows of later parts are appended to the first part's set, so the columns are
                    // those of the first part.
                    if (all == null) all = done.set;
                    else foreach (object[] row in done.set.rows) all.rows.Add(row);
                }
                // The count is the number of rows of all parts together.
                all.affected = all.rows.Count;
                return all;
            }
            CJ op;
            if (statement is SqlSelectStatement || statement is SqlXmlStatement) op = new HCe();
            else if (statement is SqlInsertStatement || statement is SqlUpsertStatement) op = new HCP();
            else if (statement is SqlUpdateStatement) op = new HCI();
            else if (statement is SqlDeleteStatement) op = new HCL();
            else throw new JI("CoreException", "The statement is not supported.");
            Result r = Run(op, parser, parameters, new CIx());
            // Only non-SELECT results get a count.
            if (!(op is HCe)) r.set.affected = r.set.rows.Count;
            // An empty result keeps its columns: the statement's, named as its rows would be.
            if (r.set.rows.Count == 0 && statement is SqlSelectStatement) r.set.columns.AddRange(Columns((SqlSelectStatement)statement));
            // A SELECT with more pages marks its last row with rows@next; the next page runs with it as input.
            string next = r.rowsAsRecords.Count == 0 ? null : r.rowsAsRecords[r.rowsAsRecords.Count - 1].Cn("rows@next");
            // Runs until a page's last row has no rows@next. Each page starts from the marker of
            // the page before it.
            while (op is HCe && !RO.wX(next))
            {
                CIx input = new CIx();
                input.Wl("rows@next", next);
                Result page = Run(new HCe(), parser, parameters, input);
                // Pages go to the row set only. rows@next never becomes a column, because
                // RowSet.Add skips names containing @.
                foreach (CIx row in page.rowsAsRecords) r.set.Add(row);
                next = page.rowsAsRecords.Count == 0 ? null : page.rowsAsRecords[page.rowsAsRecords.Count - 1].Cn("rows@next");
            }
            return r.set;
        }

        /// <summary>
        /// The columns of a SELECT as the SELECT operation (HCe) names them in its rows: an alias, a function by its
        /// name, a column by its name led in a join by its table's alias, a * by the columns of the table's metadata.
        /// </summary>
        private List<string> Columns(SqlSelectStatement select)
        {
            List<string> names = new List<string>();
            foreach (SqlColumn column in select.GetColumns())
            {
                SqlTable table = column.GetTable() ?? select.GetTable();
                // In a join, every name gets a prefix: the lower-cased alias (or the table name
                // when there is no alias) and a dot, as in a.name.
                string prefix = select.IsJoinQuery() ? (table.HasAlias() ? table.GetAlias() : table.GetName()).ToLower() + "." : "";
                if (column is SqlWildcardColumn)
                    foreach (ColumnInfo info in GetColumns(GetCatalogName(), GetSchemaName(), table.GetName()))
                        names.Add((table == select.GetTable() ? "" : prefix) + info.GetColumnName().ToLower());
                else
                    names.Add(column.HasAlias() || column is SqlFormulaColumn ? column.GetAlias().ToLower() : prefix + column.GetColumnName().ToLower());
            }
            return names;
        }

        /// <summary>The connection test: signs in and asks for the server version.</summary>
        internal void Test()
        {
            // The result is dropped. The test passes when no exception comes out of the sign-in or
            // the VH verb.
            RunVerb(bni => bni.VH(), new CIx());
        }
    }
}
