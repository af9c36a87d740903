using System;
using System.IO;
using System.Text;

namespace FacebookConnector {
  /// <summary>
  /// Writes the schema file of a custom insights table (TableName, InsightName, Period) into the
  /// Location folder; the App variant for app insights (IsApp).
  /// </summary>
  internal class CreateInsightSchemaOperation : PagedQueryBase, IOperation {
    protected virtual bool IsApp { get { return false; } }

    public void Execute(ParamSource input) {
      Configure(input, false);
      string location = Connection.GetConnectionProperty("Location");
      // The Location check comes before any file is written.
      if (StringUtil.wb(location)) {
        throw LocalizedMessages.CreateException("CreateSchemaException", "You must specify the Location connection string property to indicate where the schema file will be saved.");
      }
      string table = GetRequired(input, "TableName");
      StringBuilder schema = new StringBuilder();
      schema.Append("<rsb:script xmlns:rsb=\"http://apiscript/\">\r\n<rsb:info title=\"" + table + "\" desc=\"Insights " + GetRequired(input, "InsightName") + "\">\r\n");
      // Every insights table gets this same column set, all typed string.
      foreach (string column in new string[] { "Id", "Target", "InsightName", "Period", "Description", "Value", "EndTime", "RowNumber" }) {
        schema.Append("  <attr name=\"" + column + "\" xs:type=\"string\" />\r\n");
      }
      // bool.ToString gives "True" or "False", so it is lowered to "true" or "false".
      schema.Append("</rsb:info>\r\n<rsb:set attr=\"insightname\" value=\"" + input.eo("InsightName") + "\" />\r\n<rsb:set attr=\"period\" value=\"" + input.eo("Period") + "\" />\r\n<rsb:set attr=\"IsApp\" value=\"" + IsApp.ToString().ToLower() + "\" />\r\n");
      schema.Append("<rsb:script method=\"GET\"><rsb:call op=\"facebookADOOps.RetrieveInsights\"><rsb:push /></rsb:call></rsb:script>\r\n</rsb:script>\r\n");
      // The file is named TableName plus ".rsd" in Location. File.WriteAllText replaces any
      // existing file of that name.
      string file = Path.Combine(location, table + ".rsd");
      File.WriteAllText(file, schema.ToString());
      // FileData returns the path of the written file, not its content.
      input.TS("FileData", file);
      input.TS("Result", "Success");
      input.ea();
    }

    private string GetRequired(ParamSource input, string name) {
      if (StringUtil.wb(input.eo(name))) {
        throw LocalizedMessages.CreateException("CreateSchemaException", "The input {0} is required for this operation.", name);
      }
      return input.eo(name);
    }

    public string GetDescription() {
      return "<rsb:info desc='Creates a schema file for an insights table.'><input name='TableName' required='true'/><input name='InsightName' required='true'/><input name='Period'/><output name='FileData'/><output name='Result'/></rsb:info>";
    }
  }

  internal class CreateAppInsightSchemaOperation : CreateInsightSchemaOperation {
    protected override bool IsApp { get { return true; } }
  }
}
