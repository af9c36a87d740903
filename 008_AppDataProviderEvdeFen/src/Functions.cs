using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    /// <summary>A function the query engine knows: its name, return DbType code (-99: of its argument), argument counts.</summary>
    internal class Xu : IFunction {
        /// <summary>
        /// A returnType of -99 means the result takes the type of the argument.
        /// </summary>
        private string name;
        private int returnType;
        internal int MinArguments;
        internal int MaxArguments;
        private bool aggregate;
        private bool serverSide;

        /// <summary>
        /// Both public constructors make functions the source runs. Setting serverSide to false
        /// needs the protected constructor.
        /// </summary>
        public Xu(string name, int returnType, int minArguments, int maxArguments) : this(name, returnType, minArguments, maxArguments, false, true) { }

        public Xu(string name, int returnType, int minArguments, int maxArguments, bool aggregate) : this(name, returnType, minArguments, maxArguments, aggregate, true) { }

        protected Xu(string name, int returnType, int minArguments, int maxArguments, bool aggregate, bool serverSide) {
            this.name = name;
            this.returnType = returnType;
            MinArguments = minArguments;
            MaxArguments = maxArguments;
            this.aggregate = aggregate;
            this.serverSide = serverSide;
        }

        public string GetName() { return name; }
        public int GetReturnDataType() { return returnType; }
        public bool IsAggregateFunction() { return aggregate; }
        public bool IsServerSideFunction() { return serverSide; }
    }

    /// <summary>CASE; run by the source when made with true.</summary>
    internal class XM : Xu {
        public XM() : this(false) { }
        /// <summary>
        /// CASE takes from 1 to 1000 arguments, and its type follows its argument.
        /// </summary>
        public XM(bool serverSide) : base("CASE", -99, 1, 1000, false, serverSide) { }
    }

    /// <summary>CAST.</summary>
    internal class XL : Xu {
        public XL() : this(false) { }
        public XL(bool serverSide) : base("CAST", -99, 2, 2, false, serverSide) { }
    }

    /// <summary>EXPR (an expression the source evaluates).</summary>
    internal class EH : Xu {
        public EH(bool serverSide) : base("EXPR", -99, 1, 1, false, serverSide) { }
    }

    /// <summary>SCOPE_IDENTITY(): the last identity inserted.</summary>
    internal class XS : Xu {
        /// <summary>
        /// This function takes no arguments and returns Int64.
        /// </summary>
        public XS() : base("SCOPE_IDENTITY", (int)System.Data.DbType.Int64, 0, 0, false, false) { }
    }

    /// <summary>SYSTEM_VARIABLE(name).</summary>
    internal class XQ : Xu {
        public XQ() : base("SYSTEM_VARIABLE", (int)System.Data.DbType.String, 1, 1, false, false) { }
    }

    /// <summary>The aggregates computed locally.</summary>
    internal class Xo : Xu { public Xo() : base("COUNT", (int)System.Data.DbType.Int32, 0, 1, true, false) { } }
    /// <summary>
    /// BIG_COUNT matches COUNT in taking 0 or 1 arguments, but returns Int64 instead of Int32.
    /// </summary>
    internal class XN : Xu { public XN() : base("BIG_COUNT", (int)System.Data.DbType.Int64, 0, 1, true, false) { } }
    internal class XK : Xu { public XK() : base("SUM", -99, 1, 1, true, false) { } }
    internal class XH : Xu { public XH() : base("AVG", -99, 1, 1, true, false) { } }
    internal class Xt : Xu { public Xt() : base("MIN", -99, 1, 1, true, false) { } }
    internal class XC : Xu { public XC() : base("MAX", -99, 1, 1, true, false) { } }

    internal static class EL {
        /// <summary>A new function table.</summary>
        public static KeyValueMap<string, IFunction> v() { return new KeyValueMap<string, IFunction>(); }
    }

    /// <summary>The provider options in force.</summary>
    internal static class uij {
        /// <summary>
        /// This reads DbConfig.Current on each access, so a change to the current options is seen
        /// at once.
        /// </summary>
        public static DbOptionBuilder p { get { return DbConfig.Current; } }
    }

    /// <summary>The batch operations of a data-access layer.</summary>
    internal interface IBatchOperationMgr {
        void AddBatch(SqlParser parser);
        void AddBatch(SqlParser parser, QueryParameterCollection parameters);
        void ClearBatch();
        int[] ExecuteBatch();
        int GetBatchAffectedRows(int index);
        Exception GetBatchError(int index);
        int GetBatchCount();
    }

    /// <summary>The parts of a query a source cannot run, as the engine's evaluation reports them.</summary>
    internal interface IUnsupportedElements {
        ElementList<object> GetUnsupportedElements();
    }
}
