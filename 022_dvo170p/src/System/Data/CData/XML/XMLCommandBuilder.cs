/*
 * Builds insert, update and delete XMLCommands for an XMLDataAdapter on top of DbCommandBuilder.
 * Identifiers are quoted with configured characters, bracket default. Parameters are named @p plus
 * the ordinal. Column schema comes from a SchemaOnly reader. The conflict option always reads
 * OverwriteChanges, and the builder follows the adapter's RowUpdating event.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData.XML;
using dvo170p;
using EvdeFen.Sql;

namespace System.Data.CData.XML {
    public class XMLCommandBuilder : DbCommandBuilder {

        public XMLCommandBuilder()
            : base() {
                // Quote characters come from configuration, falling back to "[" and "]".
                this.QuotePrefix = YQd.i.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[");
                this.QuoteSuffix = YQd.i.GetConfigAsString(DbOptions.IdentifierCloseQuote, "]");
        }
        public XMLCommandBuilder(XMLDataAdapter dataAdapter)
            : this() {
            this.DataAdapter = dataAdapter;
        }

        /// <summary>
        /// Replaces the command's existing parameters with those derived from the connection's
        /// schema; an empty CommandText throws inside FillDeriveParameters.
        /// </summary>
        public static  void DeriveParameters(XMLCommand command) {
            if (command == null) {
                throw YEW.c(new ArgumentNullException("command"));
            }
            command.FillDeriveParameters();
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
        }

        public override string QuoteIdentifier(string unquoted) {
            // Backslashes are escaped first so the backslashes added for brackets are not doubled;
            // "a]b" becomes "[a\]b]" with the default quotes.
            unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
            return QuotePrefix + unquoted + QuoteSuffix;
        }

        public override string UnquoteIdentifier(string quoted) {
            if (string.IsNullOrEmpty(quoted))
                return quoted;
            // Only text starting with "[" is changed. Its first and last characters are dropped
            // and the escapes are undone, so "[a\]b]" gives "a]b"; other text comes back as given.
            if (quoted[0] == '[') {
                quoted = quoted.Substring(1, quoted.Length - 2);
                quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
            }
            return quoted;
        }


        public new XMLDataAdapter DataAdapter {
            get { return (XMLDataAdapter)base.DataAdapter; }
            set { base.DataAdapter = value; }
        }

        public new XMLCommand GetDeleteCommand() {
            return (XMLCommand)base.GetDeleteCommand();
        }

        public new XMLCommand GetDeleteCommand(bool useColumnsForParameterNames) {
            return (XMLCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }
 
        public new XMLCommand GetInsertCommand() {
            return (XMLCommand)base.GetInsertCommand();
        }

        public new XMLCommand GetInsertCommand(bool useColumnsForParameterNames) {
            return (XMLCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        protected override string GetParameterName(int ordinal) {
            // Ordinal 3 yields "@p3"; GetParameterPlaceholder returns the same string, so the
            // generated SQL and the parameter names match.
            return "@p" + ordinal;
        }

        protected override string GetParameterName(string name) {
            return "@" + name;
        }

        protected override string GetParameterPlaceholder(int ordinal) {
            return GetParameterName(ordinal);
        }

        protected override DataTable GetSchemaTable(DbCommand srcCommand) {
            // The reader is closed in the finally block even when GetSchemaTable throws.
            IDataReader idr = srcCommand.ExecuteReader( CommandBehavior.SchemaOnly);
            try {
                return idr.GetSchemaTable();
            } finally {
                idr.Close();
            }
        }

        #region Implemented now

        public new XMLCommand GetUpdateCommand() {
            return (XMLCommand)base.GetUpdateCommand();
        }

        public new XMLCommand GetUpdateCommand(bool useColumnsForParameterNames) {
            return (XMLCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// When the adapter being passed is the current one, the builder unsubscribes from its
        /// RowUpdating event; otherwise it subscribes. Any adapter that isn't an XMLDataAdapter
        /// fails the cast.
        /// </summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
            if (adapter == base.DataAdapter) {
                ((XMLDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
            } else {
                ((XMLDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
            }
        }

        private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
            this.RowUpdatingHandler(e);
        }

        /// <summary>
        /// Reads always return OverwriteChanges, so generated update and delete commands don't add
        /// original-value checks from other conflict modes.
        /// </summary>
        public override ConflictOption ConflictOption {
            get {
                return System.Data.ConflictOption.OverwriteChanges;
            }
        }

        #endregion
    }
}
