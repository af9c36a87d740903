/*
 * Checks an Excel connection by running GetTablesCommand with the connection object taken from the
 * _connection row of the language.service object, then reports success as true; any failure is
 * rethrown with a "Test connection failed" message.
 */
using System;
using EvdeFen.Sql;

namespace App.Markup {
internal class TestConnectionCommand : CommandBase, IOperation {
  public void Execute(IRequestContext context) {
    this.Y = context;
    IRow parameters = RowFactory.F(context.Xz());
    parameters.Yn("operation", "GetTables");
    ConnectionService service = (ConnectionService)context.vE("language.service");
    IRow connection = service.XM("_connection");
    parameters.Yn("connectionobject", connection.vw("connectionobject"));
    r(parameters);
    try {
      context.QL(new GetTablesCommand(), parameters, (IRowHandler)null);
      context.RD("success", "true");
      context.vI();
    }
    catch (Exception ex) {
      throw ExceptionFactory.a("ExecuteOperationException", "Test connection failed: {0}",
      new object[] { ErrorMessageBuilder.C(ex) });
    }
  }

  public string GetDescription() {
    TextBuilder description = new TextBuilder();
    // The description is rsb:info markup declaring the single success output.
    description.EE("<rsb:info                     desc='Test the connection to Excel.'>");
    description.EE("<output name='success'        desc='Whether the test was successful or not.' />");
    description.EE("</rsb:info>");
    string result = description.ToString();
    return result;
  }
}
}
