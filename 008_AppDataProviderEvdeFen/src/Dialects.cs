using System;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// A dialect whose type names, paging and quoting are given as a table of values; the named
    /// dialects registered by DataProvider2 are rows of that table.
    /// </summary>
    internal abstract class TypeTableProvider : DataProvider2 {
        /// <summary>
        /// All six fields are set once by the constructor and never changed afterwards.
        /// </summary>
        private string connectionName;
        // smallint, bit, integer, bigint, double, time, date, varchar, unbounded string
        private string[] types;
        private int maxPrecision;
        // limit, top, offset
        private bool[] paging;
        private string quoteFormat;
        private string renameFormat;

        /// <summary>
        /// types must hold nine names in the order listed above, and paging must hold three flags.
        /// A shorter array makes the matching getter throw IndexOutOfRangeException.
        /// </summary>
        protected TypeTableProvider(string connectionName, string[] types, int maxPrecision, bool[] paging, string quoteFormat, string renameFormat) {
            this.connectionName = connectionName;
            this.types = types;
            this.maxPrecision = maxPrecision;
            this.paging = paging;
            this.quoteFormat = quoteFormat;
            this.renameFormat = renameFormat;
        }

        public override string GetConnectionName() { return connectionName; }
        public override string GetSmallIntType() { return types[0]; }
        public override string GetBitType() { return types[1]; }
        public override string GetIntegerType() { return types[2]; }
        public override string GetBigIntType() { return types[3]; }
        public override string GetDoubleType() { return types[4]; }
        protected internal override int GetMaxPrecision() { return maxPrecision; }
        public override string GetTimeType() { return types[5]; }
        public override string GetDateType() { return types[6]; }
        public override string GetVarcharType() { return types[7]; }

        /// <summary>
        /// A precision of zero or below counts as unbounded. For SQL Server, (false, 50) gives
        /// "NVARCHAR(50)" and (false, 0) gives "NVARCHAR(MAX)".
        /// </summary>
        public override string GetStringType(bool unbounded, int precision) {
            // A bounded string keeps its length; an unbounded one, or one without a length, takes the long text type.
            return unbounded || precision <= 0 ? types[8] : types[7] + "(" + precision + ")";
        }

        public override bool SupportsLimit() { return paging[0]; }
        public override bool SupportsTop() { return paging[1]; }
        public override bool SupportsOffset() { return paging[2]; }
        public override string GetQuoteFormat() { return quoteFormat; }

        public override string GetRenameTableSql(string oldTableName, string newTableName) {
            // {0} takes the old name and {1} the new one, and both pass through QuoteName first,
            // so the format must not quote them again.
            return string.Format(renameFormat, QuoteName(oldTableName), QuoteName(newTableName));
        }

        protected internal override DataProvider2 CloneProvider() {
            // The clone shares the types and paging arrays with this instance. Neither array is
            // written after construction.
            return (DataProvider2)MemberwiseClone();
        }
    }

    internal class SqlServerProvider : TypeTableProvider {
        /// <summary>
        /// SQL Server pages only with TOP. Its unbounded string is the types[8] entry, not types[7]
        /// with a length.
        /// </summary>
        public SqlServerProvider() : base("System.Data.SqlClient", new string[] { "SMALLINT", "BIT", "INT", "BIGINT", "FLOAT", "TIME", "DATETIME", "NVARCHAR", "NVARCHAR(MAX)" }, 38, new bool[] { false, true, false }, "[{0}]", "EXEC sp_rename {0}, {1}") { }
        public override string GetDateTimeType() { return "DATETIME"; }
        public override string GetAutoIncrementClause() { return " INT IDENTITY(1,1) PRIMARY KEY "; }
    }

    internal class SqliteConnectionProvider : TypeTableProvider {
        public SqliteConnectionProvider() : this("Community.CsharpSqlite.SQLiteClient.SqliteConnection") { }
        /// <summary>
        /// The protected constructor lets SQLiteProvider reuse this type table under another
        /// connection name.
        /// </summary>
        protected SqliteConnectionProvider(string name) : base(name, new string[] { "SMALLINT", "BIT", "INTEGER", "BIGINT", "DOUBLE", "TIME", "DATETIME", "VARCHAR", "TEXT" }, 38, new bool[] { true, false, true }, "[{0}]", "ALTER TABLE {0} RENAME TO {1}") { }
        public override bool SupportsSchemas() { return false; }
    }

    internal class SQLiteProvider : SqliteConnectionProvider {
        public SQLiteProvider() : base("System.Data.SQLite") { }
    }

    internal class MySqlProvider : TypeTableProvider {
        public MySqlProvider() : this("MySql.Data.MySqlClient") { }
        protected MySqlProvider(string name) : base(name, new string[] { "SMALLINT", "BIT", "INT", "BIGINT", "DOUBLE", "TIME", "DATETIME", "VARCHAR", "LONGTEXT" }, 65, new bool[] { true, false, true }, "`{0}`", "RENAME TABLE {0} TO {1}") { }
        public override string GetAutoIncrementClause() { return " INTEGER PRIMARY KEY AUTO_INCREMENT "; }
        protected internal override int GetMaxScale() { return 30; }
    }

    internal class MySqlCDataProvider : MySqlProvider {
        public MySqlCDataProvider() : base("System.Data.CData.MySQL") { }
    }

    internal class MariaDbProvider : MySqlProvider {
        public MariaDbProvider() : base("org.mariadb.jdbc.Driver") { }
    }

    internal class OracleProvider : TypeTableProvider {
        public OracleProvider() : this("Oracle.DataAccess.Client") { }
        /// <summary>
        /// All three paging flags are false, so this dialect reports no LIMIT, TOP or OFFSET
        /// support.
        /// </summary>
        public OracleProvider(string name) : base(name, new string[] { "NUMBER(5)", "NUMBER(1)", "NUMBER(10)", "NUMBER(19)", "BINARY_DOUBLE", "TIMESTAMP", "DATE", "NVARCHAR2", "NCLOB" }, 38, new bool[] { false, false, false }, "\"{0}\"", "ALTER TABLE {0} RENAME TO {1}") { }
        public override bool StoresUpperCaseIdentifiers() { return true; }
        public override string GetParameterPrefix() { return ":{0}"; }
        public override string GetAutoIncrementClause() { return " NUMBER GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY "; }
    }

    internal class OracleClientProvider : OracleProvider {
        public OracleClientProvider() : base("System.Data.OracleClient") { }
    }

    internal class AccessProvider : TypeTableProvider {
        public AccessProvider() : this("Microsoft.ACE.OLEDB.12.0") { }
        /// <summary>
        /// BIGINT falls back to INTEGER, and time and date are both DATETIME. A rename copies the
        /// rows into {1} with SELECT INTO, so table {0} is left in place.
        /// </summary>
        protected AccessProvider(string name) : base(name, new string[] { "SMALLINT", "BIT", "INTEGER", "INTEGER", "DOUBLE", "DATETIME", "DATETIME", "VARCHAR", "MEMO" }, 28, new bool[] { false, true, false }, "[{0}]", "SELECT * INTO {1} FROM {0}") { }
        public override bool SupportsSchemas() { return false; }
        public override bool SupportsBatching() { return false; }
        public override string GetParameterPrefix() { return "?"; }
        public override string GetAutoIncrementClause() { return " COUNTER PRIMARY KEY "; }
    }

    internal class JetProvider : AccessProvider {
        public JetProvider() : base("Microsoft.Jet.OLEDB.4.0") { }
    }

    internal class PostgresProvider : TypeTableProvider {
        public PostgresProvider() : this("Npgsql") { }
        protected PostgresProvider(string name) : base(name, new string[] { "SMALLINT", "BOOLEAN", "INTEGER", "BIGINT", "DOUBLE PRECISION", "TIME", "TIMESTAMP", "VARCHAR", "TEXT" }, 1000, new bool[] { true, false, true }, "\"{0}\"", "ALTER TABLE {0} RENAME TO {1}") { }
        public override bool StoresLowerCaseIdentifiers() { return true; }
        public override string GetDefaultSchema() { return "public"; }
        public override string GetAutoIncrementClause() { return " SERIAL PRIMARY KEY "; }
    }

    internal class PostgreSqlCDataProvider : PostgresProvider {
        public PostgreSqlCDataProvider() : base("System.Data.CData.PostgreSQL") { }
    }

    internal class RedshiftProvider : PostgresProvider {
        public RedshiftProvider() : base("redshift") { }
        /// <summary>
        /// This overrides the table's types[8]: an unbounded or length-less string becomes
        /// VARCHAR(65535).
        /// </summary>
        public override string GetStringType(bool unbounded, int precision) { return unbounded || precision <= 0 ? "VARCHAR(65535)" : "VARCHAR(" + precision + ")"; }
    }

    internal class Db2Provider : TypeTableProvider {
        /// <summary>
        /// The bit type maps to SMALLINT, the same name as the small integer.
        /// </summary>
        public Db2Provider() : base("IBM.Data.DB2", new string[] { "SMALLINT", "SMALLINT", "INTEGER", "BIGINT", "DOUBLE", "TIME", "TIMESTAMP", "VARCHAR", "CLOB" }, 31, new bool[] { true, false, true }, "\"{0}\"", "RENAME TABLE {0} TO {1}") { }
        public override bool StoresUpperCaseIdentifiers() { return true; }
        public override string GetAutoIncrementClause() { return " INTEGER GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY "; }
    }

    /// <summary>A driver of the same family named System.Data.CData.*: ANSI types, LIMIT paging, [quoted] names.</summary>
    internal class CDataProvider : TypeTableProvider {
        /// <summary>
        /// Both the bounded and the unbounded string entries are VARCHAR, so an unbounded string
        /// gets no length.
        /// </summary>
        public CDataProvider(string name) : base(name, new string[] { "SMALLINT", "BIT", "INTEGER", "BIGINT", "DOUBLE", "TIME", "DATETIME", "VARCHAR", "VARCHAR" }, 38, new bool[] { true, false, true }, "[{0}]", "ALTER TABLE {0} RENAME TO {1}") { }
    }

    /// <summary>Any other driver: ANSI types with "quoted" names.</summary>
    internal class GenericCDataProvider : TypeTableProvider {
        public GenericCDataProvider(string name) : base(name, new string[] { "SMALLINT", "BIT", "INTEGER", "BIGINT", "DOUBLE", "TIME", "TIMESTAMP", "VARCHAR", "VARCHAR" }, 31, new bool[] { false, false, false }, "\"{0}\"", "ALTER TABLE {0} RENAME TO {1}") { }
    }
}
