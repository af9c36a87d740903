/*
 * Requests column metadata by running the factory's cB operation with HeaderOnly set to true and
 * limit 1, and calls Y.vI once for each row passed to HandleRow.
 */
using EvdeFen.Sql;

namespace App.Markup {
internal class ListColumnsCommand : CommandBase, IOperation, IRowHandler {

  public string GetDescription() {
    string description = "";
    return description;
  }

  public void Execute(IRequestContext context) {
    this.Y = context;
    IRow parameters = RowFactory.J();
    r(parameters);
    parameters.Yn("HeaderOnly", "true");
    parameters.Yn("limit", "1");
    OperationFactory factory = OperationFactories.u();
    IOperation operation = factory.cB();
    ((IRequestRunner)this.Y).QL(operation, parameters, this);
  }

  public void HandleRow(IRow row) {
    this.Y.vI();
  }
}
}
