/*
 * Prepares a select over an Excel table: copies RowId and rows@next from the request, sets query
 * to an empty string, and adds column mapping parameters before running the factory's cn
 * operation. AddColumnMappings lists the table's internal column names and type names, and in the
 * select list accepts only RTF formulas over one plain column, recording their internal source
 * names and aliases.
 */
using System;
using EvdeFen.Sql;

namespace App.Markup {
internal class SelectCommand : CommandBase, IOperation {

   public void Execute(IRequestContext context) {
        this.Y = context;
        IRow parameters = RowFactory.J();
        r(parameters);
        CopyRowParameters(parameters);
        parameters.Yn("query", "");
        OperationFactory factory = OperationFactories.u();
        // Mappings are added before Rz so the operation receives them in the same parameters row.
        AddColumnMappings(parameters);
        context.Rz(factory.cn(), parameters);
    }

   public string GetDescription() {
        string description = "";
        return description;
    }

   private void CopyRowParameters(IRow parameters) {
        IRow input = this.Y.Xz();
        string[] names = input.vK();
        for (int index = 0; index < names.Length; index++) {
            if (TextHelper2.bP(names[index], "RowId")) {
                parameters.Yn("RowId", input.vw(names[index]));
            }
            else if (TextHelper2.bP(names[index], "rows@next")) {
                parameters.Yn("rows@next", input.vw(names[index]));
            }
        }
    }

   private void AddColumnMappings(IRow parameters) {
        string tableName = this.Y.vG("Table");
        // Table takes precedence over TableName; with neither, no mapping parameters are added.
        if (TextHelper2.YV(tableName)) {
            tableName = this.Y.vG("TableName");
        }
        if (TextHelper2.YV(tableName)) {
            return;
        }
        TextBuilder rtfColumns = new TextBuilder();
        TextBuilder rtfMappings = new TextBuilder();
        TextBuilder internalColumns = new TextBuilder();
        TextBuilder columnTypes = new TextBuilder();
        SqlCollection<SqlColumn> columns = W.GetSelect().GetColumns();
        ColumnInfo[] infos = SqlHelper.u(f, tableName);
        int infoCount = infos.Length;
        for (int index = 0; index < infoCount; index++) {
            // The rowid column is left out of both lists.
            if (TextHelper2.bP("rowid", infos[index].GetExtraInfo("internalcolumnname"))) {
                continue;
            }
            // A ';' goes before every entry except the first, so internal names A, rowid and B
            // yield A;B, with the type names joined the same way.
            if (internalColumns.u() != 0) {
                internalColumns.EE(";");
                columnTypes.EE(";");
            }
            internalColumns.EE(infos[index].GetExtraInfo("internalcolumnname"));
            columnTypes.EE(ColumnTypeNames.k(infos[index].GetDataType()));
        }
        parameters.Yn("internalcolumns", internalColumns.ToString());
        parameters.Yn("columntypes", columnTypes.ToString());
        for (int index = 0; index < columns.Size(); index++) {
            SqlColumn column = columns.Get(index);
            // Plain columns need no mapping; only formula columns are checked.
            if (!(column is SqlFormulaColumn)) {
                continue;
            }
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            if (TextHelper2.bP(column.GetColumnName(), "RTF")) {
                SqlCollection<SqlExpression> arguments = formula.GetParameters();
                // Only RTF with exactly one plain column argument is accepted, and its internal
                // name is found by a case-sensitive String.Equals on the column name.
                if (arguments.Size() == 1 && arguments.Get(0) is SqlGeneralColumn) {
                    string sourceName = ((SqlGeneralColumn)arguments.Get(0)).GetColumnName();
                    string internalName = null;
                    for (int infoIndex = 0; infoIndex < infos.Length; infoIndex++) {
                        if (infos[infoIndex].GetColumnName().Equals(sourceName)) {
                            internalName = infos[infoIndex].GetExtraInfo("internalcolumnname");
                            break;
                        }
                    }
                    if (!TextHelper2.YV(sourceName) && !TextHelper2.YV(internalName)) {
                        // Each RTF entry ends with ';', so one RTF column aliased Notes over
                        // internal column C3 gives RTFColumns C3; and RTFMappingColumns Notes;.
                        rtfColumns.EE(internalName).EE(";");
                        rtfMappings.EE(formula.GetAlias()).EE(";");
                        continue;
                    }
                }
            }
            // Any other formula, or an RTF call whose source column has no internal name, throws.
            throw new ExcelException("ExcelException", "The '" + formula.GetColumnName() + "' is not supported.");
        }
        // The RTF parameters are set only when rtfColumns.u() is positive.
        if (rtfColumns.u() > 0) {
            parameters.Yn("RTFColumns", rtfColumns.ToString());
            parameters.Yn("RTFMappingColumns", rtfMappings.ToString());
        }
    }
}
}
