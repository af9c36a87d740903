/*
 * Builds table listings: GetTablesCommand runs with custom names included, each row passed to
 * HandleTableRow gets a tablename, an ishidden flag and a description, and each DefineTableName
 * value left in parameters afterwards is added with its own description.
 */
using EvdeFen.Sql;

namespace App.Markup {
internal class ListTablesCommand : CommandBase, IOperation, IRowHandler {

  public string GetDescription() {
    string description = "";
    return description;
  }

  public void Execute(IRequestContext context) {
    this.Y = context;
    IRow parameters = RowFactory.J();
    r(parameters);
    string tableName = this.Y.vG("TableName");
    // TableName is forwarded only when TextHelper2.YV returns false for it.
    if (!TextHelper2.YV(tableName)) {
      parameters.Yn("TableName", tableName);
    }
    parameters.Yn("includecustomnames", "true");
    ((IRequestRunner)this.Y).QL(new GetTablesCommand(), parameters, this);
    int count = parameters.vn("DefineTableName");
    for (int index = 0; index < count; index++) {
      string definedName = parameters.Yw("DefineTableName", index);
      this.Y.RD("tablename", definedName);
      this.Y.RD("description", "Retrieve data from the \"" + definedName + "\" defined table.");
      this.Y.vI();
    }
  }

  public void HandleTableRow(IRow row) {
    string sheet = row.vw("sheet");
    row.Yn("tablename", sheet);
    // ishidden is replaced by the text of the bool from TextHelper2.m with false as the default,
    // so it reads True or False.
    row.Yn("ishidden", string.Concat(TextHelper2.m(row.vw("ishidden"), false)));
    string range = row.vw("value");
    // A row with no range value is described as a sheet; otherwise it is described as a named
    // range and its range is quoted.
    if (TextHelper2.YV(range)) {
      this.Y.RD("description", "Retrieve data from the \"" + sheet + "\" sheet. ");
    }
    else {
      this.Y.RD("description", "Retrieve data from the \"" + sheet + "\" named range. The range is \"" + range + "\"");
    }
    this.Y.vI();
  }
}
}
