/*
 * Runs an UpdateRow, AppendRow or DeleteRow operation named by the request's operation value
 * against an Excel table. When a parsed statement W is accepted by SqlHelper.@as, the statement
 * text is passed to the session, the returned rows become indexed parameters, the command runs,
 * and a LastResultInfo status row is written per returned row; otherwise the request's own values
 * and the table's column metadata form the parameters. The fields are shared across steps:
 * LoadColumns fills columnIndexes and columnInfos before AddCellValues reads them, and
 * AddResultRow fills resultRows, which both paths read after their command.
 */
using System;
using EvdeFen.Sql;

namespace App.Markup {
internal class ExecuteOperationCommand : CommandBase, IOperation, IRowHandler {


    ////////////////////////////////////////////////////////////////////////////

    private string operationName = null;

    public void Execute(IRequestContext context) {
      // An absent or empty operation name stops the request before any parameters are built.
      operationName = context.vG("operation");
      if (operationName == null || operationName.Length == 0) {
        throw ExceptionFactory.a("ExecuteOperationException", "The operation to execute was not specified.", new object[0]);
      }
      this.Y = context;
      IRow parameters = RowFactory.J();
      r(parameters);
      if (W != null && SqlHelper.@as(W.GetStatement())) {
        ExecuteForStatement(this.Y, operationName, parameters);
      }
      else {
        ExecuteForParameters(this.Y, operationName, parameters);
      }
      // After either path, CloseFile, read through TextHelper2.m with false as the default,
      // decides whether a CloseFileCommand runs with the same parameters.
      bool closeFile = TextHelper2.m(parameters.vw("CloseFile"), false);
      if (closeFile) {
        this.Y.Rz(new CloseFileCommand(), parameters);
      }
    }

    public string GetDescription() {
      string description = "";
      return description;
    }

    public void AddResultRow(IRow row) {
      // resultRows is filled only here; both execute paths read it after passing this object to QL
      // as the row handler.
      resultRows.Add(row);
    }

    private void CopyRowParameters(IRow parameters) {
      IRow input = this.Y.Xz();
      string[] names = input.vK();
      for (int index = 0; index < names.Length; index++) {
        // The routing values table, @x-http-method and operation are skipped; of the other names
        // only RowId and rows@next are copied into parameters.
        if (TextHelper.C(names[index], "table") || TextHelper.C(names[index], "@x-http-method") ||
        TextHelper.C(names[index], "operation")) {
          continue;
        }
        if (TextHelper.C(names[index], "RowId")) {
          parameters.Yn("RowId", input.vw(names[index]));
        }
        else if (TextHelper.C(names[index], "rows@next")) {
          parameters.Yn("rows@next", input.vw(names[index]));
        }
      }
    }

    private void LoadColumns() {
      try {
        // The table comes from the parsed statement when W is set, else from the request's table
        // value.
        string tableName = W != null ? W.GetStatement().GetTableName() : this.Y.Xz().vw("table");
        ColumnInfo[] columns = SqlHelper.u(f, tableName);
        if (columns == null) {
          return;
        }
        for (int index = 0; index < columns.Length; index++) {
          ColumnInfo column = columns[index];
          // Read-only columns are left out, so they never receive a cell value.
          if (column.GetIsReadonly()) {
            continue;
          }
          string cellName = null;
          if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(DbOptions.UseInternalName)) {
            cellName = column.GetExtraInfo("internalcolumnname");
          }
          // Falls back to the display column name when internal names are turned off or
          // TextHelper2.YV returns true for the internal name.
          if (TextHelper2.YV(cellName)) {
            cellName = column.GetColumnName();
          }
          // columnInfos.k() is read before Add, so each cell name is paired with the value k()
          // gave before its column was appended; AddCellValues uses that value with columnInfos.V
          // to find the column again.
          columnIndexes.i(cellName, columnInfos.k());
          columnInfos.Add(column);
        }
      }
      catch (Exception ex) {
        throw new ExcelException("ExcelException", "The retrieving columns operation is failed.", ex);
      }
    }

    private void AddCellValues(IRow parameters) {
      IRow input = this.Y.Xz();
      NameIterator names = columnIndexes.k();
      while (names.vD()) {
        string cellName = (string)names.vf();
        string value = input.vw(cellName);
        // Columns whose request value makes TextHelper2.YV return true are skipped; each other
        // column adds one cell#, dataType# and value# entry, with the data type written as decimal
        // text.
        if (!TextHelper2.YV(value)) {
          int columnIndex = (int)columnIndexes.T(cellName);
          ColumnInfo column = (ColumnInfo)columnInfos.V(columnIndex);
          parameters.Yn("cell#", cellName);
          int dataType = column.GetDataType();
          parameters.Yn("dataType#", string.Concat(dataType));
          parameters.Yn("value#", value);
        }
      }
    }

    private void AddColumnCells(IRow parameters, SqlParser parser) {
      try {
        SqlCollection<SqlColumn> columns = parser.GetStatement().GetColumns();
        ColumnInfo[] infos = SqlHelper.u(f, parser.GetStatement().GetTableName());
        bool useInternalName = ExcelOperations.OptionBuilder.GetConfigAsBoolean(DbOptions.UseInternalName);
        if (infos == null) {
          return;
        }
        for (int columnIndex = 0; columnIndex < columns.Size(); columnIndex++) {
          SqlColumn column = columns.Get(columnIndex);
          for (int infoIndex = 0; infoIndex < infos.Length; infoIndex++) {
            ColumnInfo info = infos[infoIndex];
            // The first non-read-only metadata entry whose name matches through TextHelper2.bP
            // adds cell#, columnname# and dataType# and ends the inner search; a statement column
            // with no match adds nothing.
            if (!TextHelper2.bP(column.GetColumnName(), info.GetColumnName()) || info.GetIsReadonly()) {
              continue;
            }
            string cellName = null;
            if (useInternalName) {
              cellName = info.GetExtraInfo("internalcolumnname");
            }
            if (TextHelper2.YV(cellName)) {
              cellName = info.GetColumnName();
            }
            parameters.Yn("cell#", cellName);
            parameters.Yn("columnname#", info.GetColumnName());
            int dataType = info.GetDataType();
            parameters.Yn("dataType#", string.Concat(dataType));
            break;
          }
        }
      }
      catch (Exception ex) {
        throw new ExcelException("ExcelException", "The retrieving columns operation is failed.", ex);
      }
    }

    private void AddRowValues(IRow parameters, IRow[] rows) {
      if (rows == null) {
        return;
      }
      int columnCount = parameters.vn("columnname");
      for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++) {
        // Row 0 uses the name value, row 1 value1, row 2 value2, and so on; a null cell is stored
        // as an empty string.
        string valueName = "value" + (rowIndex == 0 ? "" : rowIndex.ToString());
        for (int columnIndex = 0; columnIndex < columnCount; columnIndex++) {
          string columnName = parameters.Yw("columnname", columnIndex);
          string value = rows[rowIndex].vw(columnName);
          parameters.Qf(valueName, value == null ? "" : value, columnIndex);
        }
        parameters.Yn("RowId#", rows[rowIndex].vw("RowId"));
        // Each row also records its RowId and the name of the value entry that holds its cells.
        parameters.Yn("RowValueAttr#", valueName);
      }
    }

    private void ExecuteForParameters(IRequestContext context, string operation, IRow parameters) {
      CopyRowParameters(parameters);
      if (TextHelper.C(operation, "UpdateRow")) {
        LoadColumns();
        AddCellValues(parameters);
        context.QL(new UpdateRowCommand(), parameters, this);
      }
      else if (TextHelper.C(operation, "AppendRow")) {
        LoadColumns();
        AddCellValues(parameters);
        context.QL(new AppendRowCommand(), parameters, this);
      }
      else if (TextHelper.C(operation, "DeleteRow")) {
        // Deletes on this path always send a count of 1.
        parameters.Yn("count", "1");
        context.QL(new DeleteRowCommand(), parameters, this);
      }
      else {
        throw ExceptionFactory.a("ExcecuteOperationException", "The operation [{0}] is not supported.",
        new object[] { operation });
      }
      // @affectedrows is 0 when no result row was collected and 1 otherwise, however many rows
      // came back.
      context.RD("@affectedrows", resultRows.k() < 1 ? "0" : "1");
      context.vI();
    }

    private void ExecuteForStatement(IRequestContext context, string operation, IRow parameters) {
      // A null result from session.J returns before any command, session.d or session.x call, or
      // status row.
      string query = SqlHelper.aa(W.GetStatement());
      IExcelSession session = f.H();
      IRow[] rows;
      try {
        rows = session.J(query);
      }
      catch (Exception ex) {
        throw new ExcelException("ExecuteOperation", TextHelper2.pW(ex));
      }
      if (rows == null) {
        return;
      }
      if (TextHelper.C(operation, "UpdateRow")) {
        AddColumnCells(parameters, W);
        AddRowValues(parameters, rows);
        context.QL(new UpdateRowCommand(), parameters, this);
      }
      else if (TextHelper.C(operation, "AppendRow")) {
        AddColumnCells(parameters, W);
        AddRowValues(parameters, rows);
        context.QL(new AppendRowCommand(), parameters, this);
      }
      else if (TextHelper.C(operation, "DeleteRow")) {
        parameters.Yn("count", "1");
        // Every returned row's RowId is added, so all of them go to a single DeleteRowCommand.
        for (int index = 0; index < rows.Length; index++) {
          parameters.Yn("RowId#", rows[index].vw("RowId"));
        }
        context.QL(new DeleteRowCommand(), parameters, this);
      }
      else {
        throw ExceptionFactory.a("ExcecuteOperationException", "The operation [{0}] is not supported.",
        new object[] { operation });
      }
      try {
        // Both session calls run only after the command returns, and any failure is rethrown as
        // ExcelException.
        session.d(query);
      }
      catch (Exception ex) {
        throw new ExcelException("ExcecuteOperationException", ErrorMessageBuilder.C(ex));
      }
      try {
        session.x(null);
      }
      catch (Exception ex) {
        throw new ExcelException("", ErrorMessageBuilder.C(ex));
      }
      StatusHeader header = new StatusHeader();
      int position = 0;
      // Header positions 0 to 4 match the order of the five values added to each status row below.
      header.i("Success", position++);
      header.i("ErrorStatusCode", position++);
      header.i("ErrorMessage", position++);
      header.i("ErrorDescription", position++);
      header.i("RowId", position++);
      NameSet affectedIds = new NameSet();
      // Only the first collected result row is read; its RowId values form the set used to mark
      // each returned row.
      if (resultRows.k() > 0) {
        IRow result = (IRow)resultRows.q(0);
        int count = result.vn("RowId");
        for (int index = 0; index < count; index++) {
          affectedIds.Add(result.Yw("RowId", index));
        }
      }
      for (int index = 0; index < rows.Length; index++) {
        IRow row = rows[index];
        IRow status = RowFactory.J();
        status.vt(true);
        NameSet values = new NameSet();
        string rowId = row.vw("RowId");
        // Appended rows are always reported as true; for other operations string.Concat of the
        // bool gives True or False depending on whether the row's RowId came back.
        if (TextHelper.C(operation, "AppendRow")) {
          values.Add("true");
        }
        else {
          values.Add(string.Concat(affectedIds.Contains(rowId)));
        }
        values.Add("");
        values.Add("");
        values.Add("");
        values.Add(rowId);
        status.vz(header);
        status.EU(values);
        try {
          // One LastResultInfo status row is passed to session.V for each returned row.
          session.V("LastResultInfo", status);
        }
        catch (Exception ex) {
          throw new ExcelException("", ErrorMessageBuilder.C(ex));
        }
      }
    }

    //////////////////////////////////////////////////////////////////////////////

      private StatusHeader columnIndexes = new StatusHeader();
      /// <summary>
      /// columnInfos holds writable column metadata in the order LoadColumns added it;
      /// columnIndexes pairs each cell name with its position there.
      /// </summary>
      private NameSet columnInfos = new NameSet();
      /// <summary>
      /// Rows passed to AddResultRow, read after commands to decide the affected-row count and
      /// which RowIds were hit.
      /// </summary>
      private NameSet resultRows = new NameSet();
      
}
}
