using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Email
{
    /// <summary>
    /// Builds commands based on a given <see cref="EmailDataAdapter"/>.
    /// </summary>
    public class EmailCommandBuilder : DbCommandBuilder {

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommandBuilder"/> class.
        /// </summary>
        public EmailCommandBuilder() {
          // The quote characters come from provider options, defaulting to square brackets.
          QuotePrefix  = DbOptionsConfig.Instance.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
          QuoteSuffix = DbOptionsConfig.Instance.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommandBuilder"/> class using the specified <see cref="EmailDataAdapter"/> object. 
        /// </summary>
        /// <param name="dataAdapter">The <see cref="EmailDataAdapter"/> for which to generate a parameter. </param>
        public EmailCommandBuilder(EmailDataAdapter dataAdapter)
          : this() {
          DataAdapter = dataAdapter;
        }

        /// <summary>
        /// Retrieves parameter information for a string from the associated data source and populates the Parameters collection of the specified EmailCommand with the parameter information.
        /// </summary>
        /// <param name="command">The <see cref="EmailCommand"/> to retrieve parameter information.</param>
        public static void DeriveParameters(EmailCommand command) {
          if (command == null) {
            throw EmailException.getInstance(new ArgumentNullException("command"));
          }

          command.FillDeriveParameters();
        }

        /// <summary>
        /// Applies the parameters.
        /// </summary>
        protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
        }

        /// <summary>
        /// Override of the CommandBuilder's QuoteIdentifier function. 
        /// Escapes the identifier and wraps it in the configured quote prefix and suffix.
        /// </summary>
        public override string QuoteIdentifier(string unquoted) {
          // Backslashes are escaped before the brackets, so the backslashes added for brackets are
          // not doubled again; for example a]b becomes [a\]b].
          unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
          return QuotePrefix + unquoted + QuoteSuffix;
        }

        /// <summary>
        /// Override of the CommandBuilder's UnquoteIdentifier function. 
        /// Unquotes an identifier from an SQL Server style bracketed request. 
        /// </summary>
        public override string UnquoteIdentifier(string quoted) {
          if (string.IsNullOrEmpty(quoted))
            return quoted;

          // Only text starting with '[' is unquoted, and it drops the first and last characters
          // whatever they are, so a one-character "[" would fail.
          if (quoted[0] == '[') {
            quoted = quoted.Substring(1, quoted.Length - 2);
            // The escapes are undone in reverse order to QuoteIdentifier, turning \\ back to one
            // backslash last.
            quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
          }

          return quoted;
        }

        public new EmailDataAdapter DataAdapter {
          get { return (EmailDataAdapter)base.DataAdapter; }
          set { base.DataAdapter = value; }
        }

        /// <summary>
        /// Gets the automatically generated Transact-SQL for a delete operation.
        /// </summary>
        /// <returns>An EmailCommand object</returns>
        public new EmailCommand GetDeleteCommand() {
          return (EmailCommand)base.GetDeleteCommand();
        }

        /// <summary>
        /// Gets the automatically generated System.Data.IDbCommand object that is used to perform delete operations when calling the System.Data.IDataAdapter.Update(System.Data.DataSet) method.
        /// </summary>
        /// <param name="useColumnsForParameterNames"><b>true</b> if generated parameter names should use column names; otherwise <b>false</b>.</param>
        /// <returns>The automatically generated System.Data.IDbCommand object required to perform delete operations.</returns>
        public new EmailCommand GetDeleteCommand(Boolean useColumnsForParameterNames) {
          return (EmailCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Gets the automatically generated System.Data.IDbCommand object that is used to perform insert operations when calling the R:System.Data.IDataAdapter.Update method.
        /// </summary>
        /// <returns>The automatically generated System.Data.IDbCommand object required to perform insert operations.</returns>
        public new EmailCommand GetInsertCommand() {
          return (EmailCommand)base.GetInsertCommand();
        }

        /// <summary>
        /// Gets the automatically generated System.Data.IDbCommand object that is used to perform insert operations when calling the System.Data.IDataAdapter.Update(System.Data.DataSet) method.
        /// </summary>
        /// <param name="useColumnsForParameterNames">If <b>true</b>, generate parameter names matching column names, if possible. If <b>false</b>, generate @p1, @p2, and so on.</param>
        /// <returns>The automatically generated System.Data.IDbCommand object required to perform insert operations.</returns>
        public new EmailCommand GetInsertCommand(Boolean useColumnsForParameterNames) {
          return (EmailCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Override of DbCommandBuilder's GetParameterName; returns "@p" followed by the ordinal.
        /// </summary>
        protected override string GetParameterName(int ordinal) {
          // Ordinal 3 gives "@p3"; placeholders use the same form, so generated SQL names match
          // the parameter names.
          return "@p" + ordinal;
        }

        /// <summary>
        /// Override of DbCommandBuilder's GetParameterName; prefixes the name with "@".
        /// </summary>
        protected override string GetParameterName(String name) {
          return "@" + name;
        }

        /// <summary>
        /// Override of DbCommandBuilder's GetParameterPlaceholder; returns the formatted
        /// parameter string for the given ordinal.
        /// </summary>
        protected override string GetParameterPlaceholder(int ordinal) {
          return GetParameterName(ordinal);
        }

        protected override DataTable GetSchemaTable(DbCommand srcCommand) {
          // Only the schema is read, so no rows are fetched to build the table.
          IDataReader schemaReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly);
          try {
            return schemaReader.GetSchemaTable();
          } finally {
            schemaReader.Close();
          }
        }

        /// <summary>
        /// Gets the automatically generated System.Data.IDbCommand object required to perform updates 
        /// when calling the System.Data.IDataAdapter.Update(System.Data.DataSet) method.
        /// </summary>
        public new EmailCommand GetUpdateCommand() {
          return (EmailCommand)base.GetUpdateCommand();
        }

        /// <summary>
        /// Gets the automatically generated System.Data.IDbCommand object required to perform updates 
        /// when calling the R:System.Data.IDataAdapter.Update(System.Data.DataSet) method.
        /// </summary>
        public new EmailCommand GetUpdateCommand(Boolean useColumnsForParameterNames) {
          return (EmailCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Set the ADO.NET RowUpdating handler.
        /// </summary>
        protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
          // The base class calls this with its current adapter to unhook and with a new one to
          // hook, so the handler is attached to just one adapter.
          if (adapter == base.DataAdapter) {
            ((EmailDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
          }
          else {
            ((EmailDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
          }
        }

        void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
          this.RowUpdatingHandler(e);
        }
        
        
        /// <summary>
        /// Not needed for Email.  
        /// </summary>
        public override ConflictOption ConflictOption {
          // Always reports OverwriteChanges, so the generated update and delete commands do not
          // check the original values.
          get { return System.Data.ConflictOption.OverwriteChanges; }
        }
    }
}
