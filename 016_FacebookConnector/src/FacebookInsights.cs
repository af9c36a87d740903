using System;

using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// Stored procedure for querying Facebook insights
  /// </summary>
  internal class FacebookInsights : PagedQueryBase, IOperation, IOperationInfo {
    ///<summary>
    ///  Returns XML or the procedure.  Used to generate the aggregate information for this stored procedure.
    ///</summary>
    ///
    public string GetDescription() {
      DescriptionBuilder sb = new DescriptionBuilder();
      sb.DQ("<rsb:info                     desc='Performs a " + "Facebook" + "Ops operation.'>");
      sb.DQ("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.DQ("<input name='ID'        desc='An Id representing insight to retrieve.' />");
      sb.DQ("<input name='Target'          desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
      sb.DQ("<input name='Period'    desc='Length of the period during which the insights were collected.'/> ");
      sb.DQ("<input name='Fromdatetime'    desc='The earliest time for insight data to have been collected.' />");
      sb.DQ("<input name='ToDateTime'      desc='The latest time for insight data to have been collected.' />");
      sb.DQ("<output name='ID'            desc='The unique identifier of the insight.' other:appwizard='true' /> ");
      sb.DQ("<output name='Target'              desc='An Id representing the target you would like to retrieve insights for. This must be the Id of a Domain, an Application, or a Post made by a Page.' />");
      sb.DQ("<output name='Name'          desc='The name of the metric.'/> ");
      sb.DQ("<output name='Period'        desc='Length of the period during which the insights were collected.'/> ");
      sb.DQ("<output name='Description'   desc='Full description of the metric.'/> ");
      sb.DQ("<output name='Values'         desc='Individual data points for the insight returned in an XML aggregate. Only returned when not specifying an Id.'    columnsize='5000'/> ");
      sb.DQ("<output name='EndTime'        desc='The end time associated with the specific value for the insight. Only returned when specifying an Id.'/>");
      sb.DQ("<output name='RowNumber'      desc='The row number of the result.'/>");
      sb.DQ("<output name='Value'          desc='The value valid for the given time.'/>");
      sb.DQ("<output name='Time'           desc='The most recent date this insight data is relevant for.'/>");
      sb.DQ("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.DQ("</rsb:info>");
      return sb.ToString();
    }
    ///<summary>
    ///  Runs the stored procedure.
    ///</summary>
    ///
    ///<param name="procedureParams">
    ///  Parameter information for the procedure.  Specifying all XML params ensures that the results are 
    ///  properly updated as output parameters.
    ///</param>
    public void Execute(ParamSource procedureParams) {
      Initialize(procedureParams);

      if (ConnectionHelper.E(Connection)) {
        ConnectionHelper.q(Context, Connection, Params);
      }

      LoadColumns();

      for (int i = 0; i < Columns.s(); i++) {
        // Add each mapped column to the request inputs.
        Params.Di(Columns.G(i));
      }

      TargetFields = Context.eJ();

      // Pseudo columns are copied only when the property is exactly *=*.
      if (!StringUtil.wb(Connection.GetConnectionProperty("PseudoColumns")) && (Connection.GetConnectionProperty("PseudoColumns").Equals("*=*"))) {
        PagedQueryBase.CopyOptions(TargetFields, Context, Params);
      }

      ValidateAppCredentials(Context, Connection);

      // Build the directives from the criteria of the query.
      KeyValueStore<string, string> directives = Features.BuildFilterMap(QueryParser.GetStatement(), QueryParameters, Columns, false);
      ValueList<string> id = Features.GetValuesFor("target");
      string nextLink = procedureParams.eo("rows@next");

      // Check to see if there is a next link. If there is, go ahead and start processing it before any major setup begins.
      if (!StringUtil.wb(nextLink) && nextLink.IndexOf("TargetList=") > -1) {
        string next = nextLink;

        if (nextLink.StartsWith("NextPage=")) {
          // Split the next page URL off the rest of the link.
          nextLink = StringSlicer.t(nextLink, 9, nextLink.IndexOf(';'));
          next = StringSlicer.I(next, 9 + nextLink.Length + 1);
        }
        else {
          // Only the target list was carried over, so there is no next page to request.
          nextLink = "";
        }

        // Parse the target list out of the link.
        string targetList = next.Substring(next.IndexOf('=') + 1);

        // Targets from the continuation link replace those taken from the query criteria.
        id = StringUtil.FD(StringUtil.l(targetList, true, ','));
      }

      ApplyDirectives(Connection, Params, directives, procedureParams);

      ValueList<string> insName = this.Features.GetValuesFor("insightname");
      // Insight names are lowercased and joined with commas, e.g. Page_Views and X become
      // page_views,x.
      if (insName.E() > 0) {
        DescriptionBuilder sb = new DescriptionBuilder();
        using (StringEnumerator<string> names = insName.U()) {
          while (names.MoveNext()) {
            string vs = names.Current;
            sb.DQ((sb.Y() > 0 ? "," : "") + vs.ToLower());
          }
        }
        Params.rB("InsightName", sb.ToString());
      }
      
      Operation = new SearchConnector();

      try {
        // Send the request for each target, or a single request when no target was given.
        if (id.E() > 0) {
          ProcessTargets(id, this, false, "target", directives, nextLink);
        }
        else {
          Execute(this);
          FetchPages(directives, this.Features);
        }
      }
      catch (WrappedException ex) {
        throw new WrappedException(ex);
      }
    }

    /// <summary>
    /// Both fetch paths only write the rows already collected in Results.
    /// </summary>
    protected internal override void FetchAll() {
      WriteRows();
    }

    protected internal override void FetchPages(KeyValueStore<string, string> directive, FacebookQueryBuilder qResult) {
      WriteRows();
    }

    private void ValidateAppCredentials(ParamSource procedureParams, ApiConnection jdbcConnection) {
      // Validate whether the user should be using app tokens rather than user tokens (IsApp=true with client_id / secret)
      if (!StringUtil.wb(procedureParams.eo("IsApp")) && StringUtil.s(procedureParams.eo("IsApp"), false)) {
        if (StringUtil.wb("client_id") || StringUtil.wb("client_secret")) {
          throw LocalizedMessages.CreateException("RetrieveInsightsException", "You must be using your own " + "Facebook" + " App to create and retrieve App Insights. Specify the OAuthClientId and OAuthClientSecret connection properties.", new object[0]);
        }
      }
    }
    /// <summary>
    /// The procedure inputs are applied first, so an equality directive on the same name overrides
    /// them.
    /// </summary>
    private void ApplyDirectives(ApiConnection connection, EntityRecord inputs, KeyValueStore<string, string> directives, ParamSource procedureParams) {
      // Pass the insight inputs of the procedure on to the request.
      inputs.rB("InsightName", procedureParams.eo("insightname"));
      inputs.rB("Period", procedureParams.eo("period"));
      inputs.rB("Target", procedureParams.eo("target"));

      KeyEnumerator keys = directives.A();
      while (keys.DD()) {
        string name = (string)keys.De();
        string value = directives.d(name);

        // Directives of the form name[=] are passed on as inputs and added to every row.
        string partOne = StringSlicer.t(name, 0, name.IndexOf('['));
        // A directive key such as Period[=] splits into Period and =. Keys with any other operator
        // are skipped.
        string partTwo = StringSlicer.t(name, name.IndexOf('[') + 1, name.IndexOf(']'));
        if (partTwo.Equals("="))
        {
          // The unmodified value is kept here and repeated on every output row. Only the request
          // input is lowercased for InsightName.
          this.SharedValues.P(partOne, value);

          // Make sure to lowercase the insighnames
          if (StringSlicer.M(partOne, "InsightName")) {
            value = value.ToLower();
          }

          inputs.rB(partOne, value);
        }
      }
    }
    private void WriteRows() {
      int count = 0;
      // When removeunderscores is absent or unparsable, it is false.
      bool removeUnderscores = StringUtil.s(Context.eo("removeunderscores"), false);

      for (int i = 0; i < Results.K(); i++) {
        // Read the next result row.
        ResultItem row = (ResultItem)Results.b(i);

        // Add any PseudoColumns that were defined.
        string[] pseudoCols = TargetFields.em();
        for (int p = 0; p < pseudoCols.Length; p++) {
          Context.TS(pseudoCols[p], TargetFields.eZ(pseudoCols[p]));
        }

        // Basic strings to go on everything.
        if (!StringUtil.wb(TargetId)) {
          Context.TS("Target", TargetId);
        }

        if (!StringUtil.wb(row.Y("description"))) {
          Context.TS("Description", row.Y("description"));
        }

        // Values.
        ResultList values = row.t("values_value_*");

        if (values.K() > 0) {
          for (int v = 0; v < values.K(); v++) {
            // The 13 is the length of "values_value_", so values_value_foo becomes the column foo.
            string cName = ((string)values.K(v)).Substring(13);
            if (!StringUtil.wb(cName)) {
              if (removeUnderscores) {
                // Facebook will often return InsightName_EndTime, eg page_posts_impressions_fb_by_type_EndTime
                // due to DataBinder limitations, replacing this with page_posts_impressions_fbByType_EndTime wont match Time and wont fill out that field.
                // So just remove the underscores on request to be safe. This only applies with RemoveUnderscores=true, should only be set for SSIS.
                cName = StringUtil.H(cName, "_", "");
              }
              Context.TS(cName, row.Y((string)values.K(v)));
            }
          }
        }

        // If the response includes endtime, parse it for a datetime 
        if (!StringUtil.wb(row.Y("values_end_time")))
        {
          // Only the leading date part (yyyy-MM-dd) of end_time is used.
          string endTime = row.Y("values_end_time").Substring(0, 10);

          TokenBuffer parser = TokenBuffer.n(endTime, "yyyy-MM-dd");
          parser.K(-1);
          Context.TS("EndTime", parser.P("yyyy-MM-dd zzzz"));
        }

        if (row.H("time") == 1) {
          Context.TS("Time", row.Y("time"));
        }

        if (row.H("values_value") == 1) {
          Context.TS("Value", row.Y("values_value"));
        }

        if (row.H("name") == 1) {
          Context.TS("insightname", row.Y("name").ToUpper());
        }

        // Set any additional input columns that may have been selected.
        KeyEnumerator addCol = SharedValues.A();
        while (addCol.DD()) {
          string colName = (string)addCol.De();
          Context.TS(colName, SharedValues.d(colName));
        }

        // RowNumber starts at 1 and counts only the rows written by this call.
        count++;
        Context.TS("RowNumber", count + "");

        // Set the next link 
        string next = row.Y("Nextpage");
        // Only next links that carry a TargetList are exposed for continuation.
        if (!StringUtil.wb(next) && next.IndexOf("TargetList=") > -1) {
          Context.TS("rows@next", next);
        }

        Context.ea();

        // Stop once the row limit has been reached.
        if (count >= this.RowLimit && this.RowLimit > 0) {
          break;
        }
      }
    }
    public void AddRow(EntityRecord record) {
      ResultItem row = ((IRowAdapter)record).K();
      Results.Add(row);
    }
  }
}
