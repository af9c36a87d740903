/*
 * A SQL dialect that uses fixed, standard type names for SMALLINT, INTEGER, DATE and the other
 * basic types. What it says about LIMIT, TOP, OFFSET and identifier case comes from the
 * RebuildOptions given to the constructor, which are read on every call. GetConnectionName returns
 * the stored dialect string, and the base class uses that string as the provider name when it
 * creates a connection.
 */
using System;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    internal sealed class GenericSqlProvider : DataProvider2 {
        private string dialectProperty;
        /// <summary>
        /// Kept apart from the base class's own options, since GetRebuildOptions is overridden to
        /// return this field.
        /// </summary>
        private RebuildOptions rebuildOptions;

        public GenericSqlProvider(
            String dialectProperty,
            RebuildOptions rebuildOptions) {
            this.dialectProperty = dialectProperty;
            this.rebuildOptions = rebuildOptions;
        }

        public override String GetConnectionName() {
            string result = dialectProperty;
            return result;
        }

        public override String GetSmallIntType() {
            string result = "SMALLINT";
            return result;
        }

        public override String GetBitType() {
            string result = "BIT";
            return result;
        }

        public override String GetIntegerType() {
            string result = "INTEGER";
            return result;
        }

        public override String GetBigIntType() {
            string result = "BIGINT";
            return result;
        }

        public override String GetDoubleType() {
            string result = "DOUBLE";
            return result;
        }

        /// <summary>
        /// GetDecimalType limits values to this, and the base GetMaxScale returns the same number.
        /// Example: GetDecimalType(40, 35) first sets precision 40 to 31, then sets scale 35 to 31,
        /// giving decimal(31, 31).
        /// </summary>
        protected internal override int GetMaxPrecision() {
            int result = 31;
            return result;
        }

        public override string GetTimeType() {
            string result = "TIME";
            return result;
        }

        public override string GetDateType() {
            string result = "DATE";
            return result;
        }

        public override string GetVarcharType() {
            string result = "VARCHAR";
            return result;
        }

        public override string GetStringType(
            bool unbounded,
            int precision) {
            // Both arguments are ignored, so the type never carries a length.
            string result = "VARCHAR";
            return result;
        }

        public override bool SupportsLimit() {
            bool result = rebuildOptions.GetUseLimit();
            return result;
        }

        public override bool SupportsTop() {
            bool result = rebuildOptions.GetUseTop();
            return result;
        }

        public override bool SupportsOffset() {
            bool result = rebuildOptions.GetUseOffset();
            return result;
        }

        /// <summary>
        /// SchemaProvider.alterName checks the upper-case flag first, so when both flags are true,
        /// names are made upper case.
        /// </summary>
        public override bool StoresUpperCaseIdentifiers() {
            bool result
                = this.rebuildOptions.GetStoresUpperCaseIdentifiers();
            return result;
        }

        public override bool StoresLowerCaseIdentifiers() {
            bool result
                = this.rebuildOptions.GetStoresLowercaseIdentifiers();
            return result;
        }

        public override RebuildOptions GetRebuildOptions() {
            // Returns the stored instance itself. A caller that changes it, as ConfigureProvider
            // does, changes what SupportsLimit and the other methods here return.
            RebuildOptions result = rebuildOptions;
            return result;
        }

        public override string GetRenameTableSql(
            string oldTableName,
            string newTableName) {
            // E.g.
            // ALTER TABLE "AD0011" RENAME TO "MAST1_"

            SqlTextBuilder renameStmt = new SqlTextBuilder();
            RebuildOptions options = GetRebuildOptions();

            renameStmt.Append("ALTER TABLE ");
            // Both names go through the options' identifier quoting.
            renameStmt.Append(options.QuoteIdentifier(oldTableName));
            renameStmt.Append(" RENAME TO ");
            renameStmt.Append(options.QuoteIdentifier(newTableName));

            string result = renameStmt.ToString();

            return result;
        }

        protected internal override DataProvider2 CloneProvider() {
            // The clone gets the same RebuildOptions object, so changes made through one provider
            // are seen by the other.
            DataProvider2 result = new GenericSqlProvider(
                this.dialectProperty,
                this.rebuildOptions);

            return result;
        }
    }
}
