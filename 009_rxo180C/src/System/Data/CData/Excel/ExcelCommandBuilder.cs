/*
 * Adapts the base DbCommandBuilder to this provider. Identifiers are quoted with configured
 * brackets and backslash escapes, parameters are named @p plus an ordinal, the schema comes from a
 * schema-only reader, and the builder hooks its adapter's RowUpdating event so that the base class
 * can supply insert, update and delete commands. The typed Get…Command methods only cast the base
 * results.
 */
namespace System.Data.CData.Excel {
  using System;
  using System.Data;
  using System.Data.Common;
  using rxo180C;
  using global::EvdeFen.Sql;
  using StatementType = System.Data.StatementType;

  public class ExcelCommandBuilder : DbCommandBuilder {
    public ExcelCommandBuilder() {
      // The quote characters come from configuration, falling back to [ and ] when none are set.
      QuotePrefix = CuH.q.GetConfigAsString(DbOptions.IdentifierOpenQuote, "[");
      QuoteSuffix = CuH.q.GetConfigAsString(DbOptions.IdentifierCloseQuote, "]");
    }

    public ExcelCommandBuilder(ExcelDataAdapter dataAdapter)
      : this() {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Since command is typed ExcelCommand, this test is true only for null, which becomes an
    /// ArgumentNullException wrapped by OxG.E; otherwise the command's parameters are replaced from
    /// the schema.
    /// </summary>
    public static void DeriveParameters(ExcelCommand command) {
      if (command is ExcelCommand == false) {
        throw OxG.E(new ArgumentNullException("command"));
      }

      command.FillDeriveParameters();
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, Boolean whereClause) {
    }

    public override string QuoteIdentifier(string unquoted) {
      //Escape '\' '[' and ']'
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
      // Backslashes are doubled first so that the ones added before brackets are not doubled
      // again; for example, a]b\c becomes [a\]b\\c] with the default quotes.
      string quoted = this.QuotePrefix + unquoted + this.QuoteSuffix;
      return quoted;
    }

    public override string UnquoteIdentifier(string quoted) {
      if (String.IsNullOrEmpty(quoted)) {
        return quoted;
      }

      // Unquoting happens only for a leading literal [, not for the configured QuotePrefix. The
      // first and last characters are dropped and the escapes undone, so [a\]b\\c] gives a]b\c.
      if (quoted[0] == '[') {
        quoted = quoted.Substring(1, quoted.Length - 2);
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }

      return quoted;
    }

    public new ExcelDataAdapter DataAdapter {
      get { return (ExcelDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = value; }
    }

    public new ExcelCommand GetDeleteCommand() {
      return (ExcelCommand)base.GetDeleteCommand();
    }

    public new ExcelCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new ExcelCommand GetInsertCommand() {
      return (ExcelCommand)base.GetInsertCommand();
    }

    public new ExcelCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal) {
      return "@p" + ordinal;
    }

    protected override string GetParameterName(string name) {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      return GetParameterName(ordinal);
    }

    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // Runs the source command in SchemaOnly mode and closes the reader in finally, even when
      // GetSchemaTable throws.
      IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly);
      try {
        return reader.GetSchemaTable();
      }
      finally {
        reader.Close();
      }
    }

    public new ExcelCommand GetUpdateCommand() {
      return (ExcelCommand)base.GetUpdateCommand();
    }

    public new ExcelCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // The base DataAdapter setter calls this first with the old adapter while it is still
      // current, which detaches the handler, and then with the new one before storing it, which
      // attaches the handler.
      if (adapter == base.DataAdapter) {
        ((ExcelDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      } else {
        ((ExcelDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    /// <summary>
    /// Forwards to the base RowUpdatingHandler, which supplies the generated command for the row
    /// being updated.
    /// </summary>
    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      RowUpdatingHandler(e);
    }

    public override ConflictOption ConflictOption {
      // Fixed at OverwriteChanges, so generated update and delete commands match rows by primary
      // key only.
      get { return ConflictOption.OverwriteChanges; }
    }
  }
}
