/*
 * Adapts parsed SQL for an Excel data connection. ColumnsModifier rewrites the select list of a
 * statement so that, in the COLUMNS clause, it is not left empty: it falls back to a key column,
 * then the first column, then a constant. SqlFunctionResolver keeps static client and server
 * function tables, filled from configuration by its static constructor. It adds per-instance local
 * and registered maps and decides for each formula column whether its function is looked up as
 * server-side or client-side. BatchOperationWrapper forwards batch calls to the first batch
 * manager in the context's data access chain and can switch auto-commit off around execution.
 * CustomDialect matches configured compare operators against a lookahead token.
 */
using System;

using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// Query modifier that completes the selected column list for Excel.
    /// </summary>
    internal sealed class ColumnsModifier :
        SqlModifier {
        /// <summary>
        /// Source of the table's column metadata for the fallback column; when null, the fallback
        /// is a constant column instead.
        /// </summary>
        IDataConnection connection;

        /// <summary>
        /// Decides whether constant columns may stay in the select list.
        /// </summary>
        DbOption options;

        /// <summary>
        /// Supplies the statement whose table is used when a fallback column must be built.
        /// </summary>
        SqlParser parser;

        public ColumnsModifier (SqlParser parser, DbOption options, IDataConnection connection) {
            this.parser = parser;
            this.options = options;
            this.connection = connection;
        }

        /// <summary>
        /// Acts only while visiting the COLUMNS clause. Example: with a source that does not
        /// resolve constants, "SELECT 1, A" keeps [A] and returns it. "SELECT 1" leaves nothing
        /// kept, and an empty list also has nothing, so both reach the fallback at the end and
        /// return one generated column.
        /// </summary>
        protected override SqlCollection<U> Visit<U>(SqlCollection<U> columns) {
            if (_clause != CLAUSE_TYPE.COLUMNS) {
                return columns;
            }

            SqlCollection<U> kept = new SqlCollection<U>();
            bool removedConstant = false;
            SqlCollectionEnum<U> items = columns.GetEnumerator();
            try {
                while (items.MoveNext()) {
                    U item = items.Current;
                    // Constant columns are dropped only when the source cannot resolve them
                    // itself; every other item is copied in order.
                    if (item is SqlConstantColumn && !options.GetSourceResolvesConstantColumns()) {
                        removedConstant = true;
                    } else {
                        kept.Add(item);
                    }
                }
            } finally {
                // The enumerator is disposed in finally so it is released even if Add or the
                // option lookup throws.
                if (items != null) {
                    ((IDisposable) items).Dispose();
                }
            }

            // When nothing was removed and the list is non-empty, the original collection instance
            // is returned unchanged rather than the copy.
            if (!removedConstant && columns.Size() != 0) {
                return columns;
            }
            if (kept.Size() > 0) {
                return kept;
            }

            // From here the list is empty, so one column is generated for the statement's table.
            SqlTable table = parser.GetStatement().GetTable();
            if (connection == null) {
                // With no connection the column set cannot be read, so a constant named COLUMN0
                // with the numeric literal 1 is used.
                kept.Add((U) (object) new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1")));
            } else {
                // The columns are fetched by catalog, schema and name of the statement's table.
                ColumnInfo[] infos = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                SqlColumn column = null;
                // The first key column wins; the loop stops at it, and its name is used as both
                // name and alias.
                foreach (ColumnInfo info in infos) {
                    if (info.GetIsKey()) {
                        column = new SqlGeneralColumn(table, info.GetColumnName(), info.GetColumnName());
                        break;
                    }
                }
                if (column == null) {
                    // Without a key column the first listed column is used; a table reporting no
                    // columns gets the COLUMN0 constant as well.
                    if (infos.Length > 0) {
                        column = new SqlGeneralColumn(table, infos[0].GetColumnName(), infos[0].GetColumnName());
                    } else {
                        column = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
                    }
                }
                // The cast passes through object because the generic U cannot be converted from
                // SqlColumn directly.
                kept.Add((U) (object) column);
            }
            return kept;
        }
    }


    /// <summary>
    /// Finds the IFunction for a function name, using the static client and server tables plus this
    /// instance's local and registered maps, and decides whether a formula column runs on the
    /// server.
    /// </summary>
    internal class SqlFunctionResolver :
        IFunctionResolver {
        /// <summary>
        /// Resolution mode read from configuration, defaulting to "WithoutPrecedence". "Disable"
        /// limits mode-0 lookups to client functions. Any value other than "WithoutPrecedence" or
        /// "Disable" makes mode-0 lookups prefer server functions.
        /// </summary>
        static string sourceResolvesFunctions;
        /// <summary>
        /// Shared by every instance and keyed by upper-case names; built from configuration in
        /// Initialize.
        /// </summary>
        static KeyValueMap<string, IFunction> serverFunctions;
        /// <summary>
        /// Shared by every instance; Initialize seeds it with CASE, CAST, SCOPE_IDENTITY and
        /// SYSTEM_VARIABLE.
        /// </summary>
        static KeyValueMap<string, IFunction> clientFunctions;

        /// <summary>
        /// Created on first RegisterLocal. WithStatement copies the reference, so copies made after
        /// creation share one map.
        /// </summary>
        KeyValueMap<string, IFunction> localFunctions;
        /// <summary>
        /// Created on first Register and shared by reference with copies from WithStatement; Lookup
        /// reads it only while useRegisteredFunctions is true.
        /// </summary>
        KeyValueMap<string, IFunction> registeredFunctions;

        SqlStatement statement;

        ConnectionContext context;

        /// <summary>
        /// The tables are filled before any static or instance member is used. A later explicit
        /// Initialize rebuilds both tables and discards functions added through RegisterGlobal.
        /// </summary>
        static SqlFunctionResolver () {
            Initialize();
        }

        /// <summary>
        /// Only gates the registered map in Lookup; local functions are still found when this is
        /// false.
        /// </summary>
        bool useRegisteredFunctions = true;

        public SqlFunctionResolver (ConnectionContext context) {
            this.context = context;
        }

        public static void Initialize() {
            clientFunctions = EL.v();
            clientFunctions.o("CASE", new XM());
            clientFunctions.o("CAST", new XL());
            clientFunctions.o("SCOPE_IDENTITY", new XS());
            clientFunctions.o("SYSTEM_VARIABLE", new XQ());
            serverFunctions = new KeyValueMap<string, IFunction>();
            // A missing setting yields null, and the loop below then leaves the server table
            // empty.
            string[] names = uij.p.GetConfigAsStringArray(DbOptions.ServerSideFunctions, null);
            int index = 0;
            while (names != null && index < names.Length) {
                // Names are upper-cased, and a name repeated in another case is skipped, so the
                // first occurrence wins.
                string name = names[index].ToUpper();
                if (!serverFunctions.ContainsKey(name)) {
                    IFunction function;
                    // The aggregate and special names get fixed Xu, XM, XL or EH instances with
                    // preset arguments instead of the generic entry below.
                    if (name.Equals("SUM")) {
                        function = new Xu("SUM", -99, 1, 1, true);
                    } else if (name.Equals("AVG")) {
                        function = new Xu("AVG", -99, 1, 1, true);
                    } else if (name.Equals("MIN")) {
                        function = new Xu("MIN", -99, 1, 1, true);
                    } else if (name.Equals("MAX")) {
                        function = new Xu("MAX", -99, 1, 1, true);
                    } else if (name.Equals("COUNT")) {
                        function = new Xu("COUNT", 11, 0, 1, true);
                    } else if (name.Equals("COUNT_BIG")) {
                        function = new Xu("COUNT_BIG", 12, 1, 1, true);
                    } else if (name.Equals("COUNT_DISTINCT")) {
                        function = new Xu("COUNT_DISTINCT", 11, 1, 1, true);
                    } else if (name.Equals("CASE")) {
                        function = new XM(true);
                    } else if (name.Equals("CAST")) {
                        function = new XL(true);
                    } else if (name.Equals("EXPR")) {
                        function = new EH(true);
                    } else {
                        // For any other name the return type starts at -99 and is copied from a
                        // same-named client function only when that type is not -99. Example:
                        // configured "system_variable" becomes SYSTEM_VARIABLE and takes the
                        // client entry's type, while "len" becomes Xu("LEN", -99, 0, 255).
                        int returnType = -99;
                        if (clientFunctions.ContainsKey(name)) {
                            IFunction known = clientFunctions.d(name);
                            if (known != null && known.GetReturnDataType() != -99) {
                                returnType = known.GetReturnDataType();
                            }
                        }
                        function = new Xu(name, returnType, 0, 255);
                    }
                    serverFunctions.o(name, function);
                }
                index++;
            }
            // The mode is read after the tables are built and is used by every instance's Lookup.
            sourceResolvesFunctions = uij.p.GetConfigAsString(DbOptions.SourceResolvesFunctions, "WithoutPrecedence");
        }

        /// <summary>
        /// Returns a new resolver bound to the given statement that shares this one's maps by
        /// reference and copies the flag. A map still null here is created separately by whichever
        /// resolver registers first.
        /// </summary>
        public SqlFunctionResolver WithStatement(SqlStatement statement) {
            SqlFunctionResolver resolver = new SqlFunctionResolver(context);
            resolver.localFunctions = localFunctions;
            resolver.registeredFunctions = registeredFunctions;
            resolver.useRegisteredFunctions = useRegisteredFunctions;
            resolver.statement = statement;
            return resolver;
        }

        /// <summary>
        /// Adds to the server or client table according to the function's own IsServerSideFunction,
        /// under the upper-case name, so it is visible to every instance. Registration proceeds
        /// only when StringUtil.fx(name) is false; a null function yields a null name.
        /// </summary>
        public static void RegisterGlobal(IFunction function) {
            string name = function == null ? null : function.GetName();
            if (!StringUtil.fx(name)) {
                string key = name.ToUpper();
                if (function.IsServerSideFunction()) {
                    serverFunctions.o(key, function);
                } else {
                    clientFunctions.o(key, function);
                }
            }
        }

        /// <summary>
        /// Unlike Register, this performs no duplicate check before adding to the local map.
        /// </summary>
        public void RegisterLocal(IFunction function) {
            string name = function == null ? null : function.GetName();
            if (!StringUtil.fx(name)) {
                string key = name.ToUpper();
                if (localFunctions == null) {
                    localFunctions = new KeyValueMap<string, IFunction>();
                }
                localFunctions.o(key, function);
            }
        }

        /// <summary>
        /// When false, Lookup skips registeredFunctions, which also lets Register accept names that
        /// exist only there.
        /// </summary>
        public void SetUseRegisteredFunctions(bool value) {
            useRegisteredFunctions = value;
        }

        /// <summary>
        /// Mode 1 asks for client functions, 2 for server functions, and 0 for both in the
        /// configured order. A null lookup result becomes an "Unknown function" ExcelException, so
        /// callers never receive null.
        /// </summary>
        public IFunction GetRegisteredFunction(string name, int mode) {
            IFunction function = Lookup(name, mode);
            if (function == null) {
                throw new ExcelException("Functions", MessageFormatter.L("Unknown function: {0}", new object[] { name }));
            }
            return function;
        }

        /// <summary>
        /// Resolves with the fixed table name "DummyTableName", this resolver's statement and the
        /// static mode.
        /// </summary>
        public IFunction ResolveFunction(SqlFormulaColumn column) {
            return ResolveCore(this, context.xy(), "DummyTableName", statement, column, sourceResolvesFunctions);
        }

        /// <summary>
        /// Rejects any name a mode-0 Lookup already finds, whether in the static tables, the local
        /// map, or the registered map while enabled.
        /// </summary>
        public void Register(IFunction function) {
            string name = function == null ? null : function.GetName();
            if (!StringUtil.fx(name)) {
                string key = name.ToUpper();
                if (Lookup(name, 0) != null) {
                    throw new ExcelException("Functions", MessageFormatter.L("The function '{0}' already exists.", new object[] { name }));
                }
                if (registeredFunctions == null) {
                    registeredFunctions = new KeyValueMap<string, IFunction>();
                }
                registeredFunctions.o(key, function);
            }
        }

        /// <summary>
        /// Picks the function in one of three ways. "Disable" uses ResolveDisabledFunction.
        /// "FullFunction" builds a generic Xu for any name. Otherwise CanServerExecute selects
        /// lookup mode 2 or 1, and a failed lookup falls back to a generic Xu only in
        /// "UnregisteredFunction" mode; any other failure is rethrown.
        /// </summary>
        public static IFunction ResolveCore(IFunctionResolver resolver, IQueryEvaluation evaluation, string tableName, SqlStatement statement, SqlFormulaColumn column, string resolveMode) {
            string name = column.GetColumnName();
            bool supportNoTable = uij.p.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false);
            bool noTable = StringUtil.fx(tableName);
            IFunction function = null;
            if (resolveMode != null && global::StringUtil.K(resolveMode, "Disable")) {
                function = ResolveDisabledFunction(resolver, name);
            } else if (resolveMode != null && global::StringUtil.K(resolveMode, "FullFunction") && !(noTable && !supportNoTable)) {
                function = new Xu(name.ToUpper(), -99, 0, 1000);
            } else {
                bool serverSide = CanServerExecute(resolver, evaluation, statement, column);
                try {
                    function = resolver.GetRegisteredFunction(name, serverSide ? 2 : 1);
                } catch (Exception ex) {
                    if (resolveMode != null && global::StringUtil.K(resolveMode, "UnregisteredFunction") && !(noTable && !supportNoTable)) {
                        function = new Xu(name.ToUpper(), -99, 0, 1000);
                    } else {
                        throw ex;
                    }
                }
            }
            return function;
        }

        /// <summary>
        /// Any failure during resolution, including an unknown function, is reported as not
        /// server-side.
        /// </summary>
        public bool IsServerSideFunction(string tableName, SqlFormulaColumn column) {
            try {
                IFunction function = ResolveCore(this, context.xy(), tableName, statement, column, sourceResolvesFunctions);
                return function != null && function.IsServerSideFunction();
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Searches the static tables first according to mode, then the local map, then the
        /// registered map. Example in mode 0 with "WithoutPrecedence": CASE is taken from the
        /// client table even when it is also configured server-side.
        /// </summary>
        private IFunction Lookup(string name, int mode) {
            // When StringUtil.fx(name) holds, an "Unknown function" error is raised with an empty
            // name in the message.
            if (StringUtil.fx(name)) {
                throw new ExcelException("Functions", MessageFormatter.L("Unknown function: {0}", new object[] { "" }));
            }
            string key = name.ToUpper();
            if (mode == 1) {
                if (clientFunctions.ContainsKey(key)) {
                    return clientFunctions.d(key);
                }
            } else if (mode == 2) {
                if (serverFunctions.ContainsKey(key)) {
                    return serverFunctions.d(key);
                }
            } else if (mode == 0) {
                if (sourceResolvesFunctions.Equals("WithoutPrecedence")) {
                    if (clientFunctions.ContainsKey(key)) {
                        return clientFunctions.d(key);
                    }
                    if (serverFunctions.ContainsKey(key)) {
                        return serverFunctions.d(key);
                    }
                } else if (sourceResolvesFunctions.Equals("Disable")) {
                    if (clientFunctions.ContainsKey(key)) {
                        return clientFunctions.d(key);
                    }
                } else {
                    if (serverFunctions.ContainsKey(key)) {
                        return serverFunctions.d(key);
                    }
                    if (clientFunctions.ContainsKey(key)) {
                        return clientFunctions.d(key);
                    }
                }
            }

            IFunction function = null;
            if (localFunctions != null && localFunctions.ContainsKey(key)) {
                function = localFunctions.d(key);
            }
            if (function == null && useRegisteredFunctions && registeredFunctions != null && registeredFunctions.ContainsKey(key)) {
                function = registeredFunctions.d(key);
            }
            // A mode-1 request never returns a server-side function from the local or registered
            // maps, even though one was found there.
            if (function != null && mode == 1 && function.IsServerSideFunction()) {
                return null;
            }
            return function;
        }

        /// <summary>
        /// Returns true when a function name cannot be resolved at all. For nested query or join
        /// tables it returns false for client-only functions and true unless a client lookup also
        /// succeeds. Otherwise client-only gives false and server aggregates give true; the
        /// evaluation is then consulted, and functions also available on the client need every
        /// nested formula parameter to pass too.
        /// </summary>
        public static bool CanServerExecute(IFunctionResolver resolver, IQueryEvaluation evaluation, SqlStatement statement, SqlFormulaColumn column) {
            string name = column.GetColumnName();
            IFunction function = null;
            if (IsNestedStatement(statement)) {
                try {
                    function = resolver.GetRegisteredFunction(name, 0);
                } catch (Exception) {
                    return true;
                }
                if (function != null && !function.IsServerSideFunction()) {
                    return false;
                }
                return !IsRegistered(resolver, name, 1);
            }

            try {
                function = resolver.GetRegisteredFunction(name, 0);
            } catch (Exception) {
                return true;
            }
            if (function != null) {
                if (!function.IsServerSideFunction()) {
                    return false;
                }
                if (function.IsAggregateFunction()) {
                    return true;
                }
            }

            IQueryEvaluationResult result = null;
            try {
                // An evaluation failure is swallowed, leaving result null so the
                // unsupported-element check is skipped.
                result = evaluation.CanExecute(new SQLQuery(new SqlParser(statement), QUERY_TYPE.UNKNOWN));
            } catch (Exception) {
            }
            if (result is IUnsupportedElements && ((IUnsupportedElements)result).GetUnsupportedElements() != null) {
                ElementList<object> unsupported = ((IUnsupportedElements)result).GetUnsupportedElements();
                // A column the evaluation lists as unsupported is kept on the client.
                if (unsupported.Contains(column)) {
                    return false;
                }
            }

            // Without a client version the server is the only option.
            if (!IsRegistered(resolver, name, 1)) {
                return true;
            }
            // Recurses into formula parameters, so the depth follows how deeply the formulas are
            // nested; one failing parameter keeps the whole column on the client.
            SqlCollectionEnum<SqlExpression> parameters = column.GetParameters().GetEnumerator();
            try {
                while (parameters.MoveNext()) {
                    object parameter = parameters.Current;
                    SqlFormulaColumn formula = parameter as SqlFormulaColumn;
                    if (formula != null && !CanServerExecute(resolver, evaluation, statement, formula)) {
                        return false;
                    }
                }
            } finally {
                if (parameters != null) {
                    ((IDisposable) parameters).Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Exceptions from the lookup are swallowed, so "unknown" and "not found" both give false.
        /// </summary>
        static bool IsRegistered(IFunctionResolver resolver, string name, int mode) {
            IFunction function = null;
            try {
                function = resolver.GetRegisteredFunction(name, mode);
            } catch (Exception) {
            }
            return function != null;
        }

        /// <summary>
        /// A null statement, or one without a table, counts as not nested.
        /// </summary>
        static bool IsNestedStatement(SqlStatement statement) {
            if (statement == null) {
                return false;
            }
            SqlTable table = statement.GetTable();
            return table != null && (table.IsNestedQueryTable() || table.IsNestedJoinTable());
        }

        /// <summary>
        /// Eight names map to fixed function instances; every other name goes through a client-mode
        /// lookup, which throws for unknown names.
        /// </summary>
        static IFunction ResolveDisabledFunction(IFunctionResolver resolver, string name) {
            if (global::StringUtil.K(name, "CAST")) {
                return new XL();
            } else if (global::StringUtil.K(name, "CASE")) {
                return new XM();
            } else if (global::StringUtil.K(name, "COUNT")) {
                return new Xo();
            } else if (global::StringUtil.K(name, "BIG_COUNT")) {
                return new XN();
            } else if (global::StringUtil.K(name, "SUM")) {
                return new XK();
            } else if (global::StringUtil.K(name, "AVG")) {
                return new XH();
            } else if (global::StringUtil.K(name, "MIN")) {
                return new Xt();
            } else if (global::StringUtil.K(name, "MAX")) {
                return new XC();
            } else {
                return resolver.GetRegisteredFunction(name, 1);
            }
        }
    }


    /// <summary>
    /// Forwards batch operations to an inner manager. When none was found, adds and clears do
    /// nothing and queries return 0, null or an empty array.
    /// </summary>
    internal class BatchOperationWrapper :
        IBatchOperationMgr {
        ConnectionContext context;

        IBatchOperationMgr inner;
        /// <summary>
        /// Starts at 1 and is incremented after every ExecuteBatch call, including failed calls and
        /// calls with no inner manager.
        /// </summary>
        internal int executionCount = 1;

        public BatchOperationWrapper (ConnectionContext context) {
            this.context = context;
            // A failure while searching the chain is ignored, leaving inner null.
            try {
                inner = FindBatchManager(context);
            } catch (Exception) {
            }
        }

        public void AddBatch(SqlParser parser) {
            if (inner != null) {
                inner.AddBatch(parser);
            }
        }

        public void AddBatch(SqlParser parser, QueryParameterCollection parameters) {
            if (inner != null) {
                inner.AddBatch(parser, parameters);
            }
        }

        public void ClearBatch() {
            if (inner != null) {
                inner.ClearBatch();
            }
        }

        /// <summary>
        /// When context.C("DisableAutoCommitInBatch", true) holds and the inner manager has
        /// auto-commit on, it is switched off for the batch. A failure while switching is passed to
        /// context.DV and the batch still runs.
        /// </summary>
        public int[] ExecuteBatch() {
            bool autoCommitChanged = false;
            try {
                if (context.C("DisableAutoCommitInBatch", true) && GetInnerAutoCommit()) {
                    autoCommitChanged = SetInnerAutoCommit(false);
                }
            } catch (Exception ex) {
                context.DV(ex.Message, 2);
            }
            try {
                if (inner == null) {
                    return new int[0];
                }
                return inner.ExecuteBatch();
            } catch (Exception ex) {
                // On failure context.i() is called before the error is rethrown wrapped in an
                // ExcelException.
                context.i();
                throw new ExcelException("Batch", Arr.y(ex));
            } finally {
                executionCount++;
                // Auto-commit is restored only when this call actually turned it off, and
                // context.W() runs first.
                if (autoCommitChanged) {
                    context.W();
                    SetInnerAutoCommit(true);
                }
            }
        }

        public int GetBatchAffectedRows(int index) {
            if (inner != null) {
                return inner.GetBatchAffectedRows(index);
            }
            return 0;
        }

        public Exception GetBatchError(int index) {
            if (inner != null) {
                return inner.GetBatchError(index);
            }
            return null;
        }

        public int GetBatchCount() {
            if (inner != null) {
                return inner.GetBatchCount();
            }
            return 0;
        }

        /// <summary>
        /// Walks the data access chain through GetNext and returns the first element that is also a
        /// batch manager.
        /// </summary>
        static IBatchOperationMgr FindBatchManager(ConnectionContext context) {
            IDataAccess access = context.z();
            while (access != null) {
                if (access is IBatchOperationMgr) {
                    return (IBatchOperationMgr) access;
                }
                access = access.GetNext();
            }
            return null;
        }

        /// <summary>
        /// An inner manager that is not an IDataAccess reports false, so ExecuteBatch never changes
        /// its auto-commit.
        /// </summary>
        bool GetInnerAutoCommit() {
            IDataAccess access = inner as IDataAccess;
            if (access != null) {
                return access.GetAutoCommit();
            }
            return false;
        }

        /// <summary>
        /// Returns whether the setting was applied, which ExecuteBatch records to decide on
        /// restoring it.
        /// </summary>
        bool SetInnerAutoCommit(bool value) {
            IDataAccess access = inner as IDataAccess;
            if (access != null) {
                access.SetAutoCommit(value);
                return true;
            }
            return false;
        }
    }


    internal class CustomDialect :
        Dialect {
        public override String GetCustomCompareOp(SqlTokenizer tokenizer) {
            // With no configured operators, no custom compare operator is recognised and null is
            // returned.
            string[] operators = uij.p.GetConfigAsStringArray(DbOptions.SQLDialectCustomCompareOp);
            if (operators != null) {
                // The token from LookaheadToken2 is compared with each configured operator in
                // order, and the first equal one is returned.
                SqlToken token = tokenizer.LookaheadToken2();
                foreach (string op in operators) {
                    if (token.Equals(op)) {
                        return op;
                    }
                }
            }
            return null;
        }
    }
}
