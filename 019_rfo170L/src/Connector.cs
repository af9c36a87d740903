using System;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;
using System.Collections;
using Events = rfo170L.cQo;
using EventArguments = rfo170L.cSp;
using CommonUtilities = rfo170L.po;
using IActionHandler = rfo170L.cm;
using ActionHandlerQuery = rfo170L.JJZ;
using ActionHandlerQueryMore = rfo170L.JJZ;
using ActionHandlerUpdate = rfo170L.JmS;
using ActionHandlerDelete = rfo170L.JJm;
using ActionHandlerInsert = rfo170L.Jcl;
using ActionHandlerUpsert = rfo170L.Jmt;
using ActionHandlerGetUserInfo = rfo170L.JJb;
using ActionHandlerGetSessionInternal = rfo170L.JJa;
using ActionHandlerGetCustomReport = rfo170L.JJv;
using ActionHandlerGetUserAuthorizationURL = rfo170L.JJY;
using ActionHandlerAbortJob = rfo170L.Jcf;
using ActionHandlerCloseJob = rfo170L.JcZ;
using ActionHandlerCreateBatch = rfo170L.JJc;
using ActionHandlerGetBatchResults = rfo170L.JJx;
using ActionHandlerGetJob = rfo170L.JJt;
using ActionHandlerDownloadAttachmentQuery = rfo170L.Jmm;
using ActionHandlerDescribeObject = rfo170L.JJp;
using ActionHandlerQueryBatchQuery = rfo170L.JcQ;
using ActionHandlerGetJobBatchIds = rfo170L.JJr;
using ActionHandlerConvertLead = rfo170L.JJo;
using ActionHandlerGetDeleted = rfo170L.JJw;
using ActionHandlerGetUpdated = rfo170L.JJi;
using ActionHandlerMerge = rfo170L.JJN;
using CSharpException = rfo170L.mw;
using QXmlNode = rfo170L.cQt;
using VirtualConnector = rfo170L.vw;

namespace rfo170L
{
  /// <summary>
  /// Connector class implements the components
  /// that are driver specific such as handling the results
  /// and constructing the requests from the user query.
  /// </summary>
  internal class Connector {
    public static int BATCH_SIZE = 5000;
    public static string DATE_FORMAT = "yyyy-MM-dd";
    public static string DATETIME_FORMAT = "yyyy-MM-dd'T'HH:mm:sszzz";
    private static int MAX_ERROR_RETRIES = 1;
    // Standard faultstring XPath for all APIs
    public static string[] FAULT_STRING_XPATHS = new string[]{"/Envelope/Body/Fault/faultstring"};
    // Standard faultcode XPath for all APIs
    public static string[] FAULT_CODE_XPATHS = new string[]{"/Envelope/Body/Fault/faultcode"};
    // Standard hidden faultcodes for all APIs.
    public static string[] HIDDEN_FAULT_CODES = new string[]{"/Envelope/Body/Fault/faultcode","/Envelope/Body/Fault/faultcode","/Envelope/Body/Fault/faultcode"};
    // Standard hidden faultstring values for all APIs
    public static string[] HIDDEN_FAULT_STRINGS = new string[]{
      "sf:QUERY_TIMEOUT",
      "sf:REQUEST_RUNNING_TOO_LONG",
      "sf:SERVER_UNAVAILABLE"
    };

    private const int DATA_TYPE_DATE = 5;
    private const int DATA_TYPE_DATETIME = 6;
    private const int DATA_TYPE_STRING = 16;

    protected internal ArrayList newRows = new ArrayList();
    protected internal Events events = null;
    protected internal EventArguments eventArguments = null;
    protected internal SqlParser query = null;
    protected internal EvdeFen.Sql.IDataConnection connection = null;
    protected internal QueryUtilities dummyUtils = null;
    protected internal string connectionObject = null;

    /// <summary>
    /// Handle Query Parser event from the base.
    /// </summary>
    protected internal  void  queryParserEvent(Events evts) {
      events = evts;
      connection = (EvdeFen.Sql.IDataConnection) evts.Wa("connection");
      connectionObject = connection.GetConnectionProperty("connectionobject");
      query = (SqlParser) events.Wa("query");
      // Query utilities are created only when a parsed statement exists.
      if(query != null) {
        dummyUtils = new QueryUtilities(connection,query.GetStatement());
      }
      eventArguments = evts.WS();
      CommonUtilities.R(
                        eventArguments,
                        FAULT_STRING_XPATHS,
                        FAULT_CODE_XPATHS,
                        HIDDEN_FAULT_CODES,
                        HIDDEN_FAULT_STRINGS,
                        "EQUALS",
                        null, // any column failure string
                        null,
                        "xml"
                       );
      EventUtilities.ReturnTransactionIdentifier(evts, eventArguments);
    }
    #region Common Utilities

    /// <summary>
    /// Creates a new or appropriate action handler object based on the
    /// operation passed.
    /// </summary>
    /// <param name="operation">operation to perform</param>
    /// <returns>IActionHandler instance</returns>
    public static IActionHandler getActionHandler(string operation) {
      IActionHandler actionHandler = null;
      // Names are compared case-sensitively, and an unknown name throws. A null operation throws
      // NullReferenceException before reaching that check.
      if (operation.Equals("salesforceQuery")) {
        actionHandler = new ActionHandlerQuery();
      } else if (operation.Equals("salesforceQueryMore")) {
        actionHandler = new ActionHandlerQueryMore();
      } else if (operation.Equals("salesforceQueryBulk")){
        actionHandler = new ActionHandlerQueryBulk();
      }else if (operation.Equals("salesforceUpdateRow")) {
        actionHandler = new ActionHandlerUpdate();
      } else if (operation.Equals("salesforceDeleteRow")) {
        actionHandler = new ActionHandlerDelete();
      } else if (operation.Equals("salesforceAddRow")) {
        actionHandler = new ActionHandlerInsert();
      } else if (operation.Equals("salesforceUpsertRow")) {
        actionHandler = new ActionHandlerUpsert();
      } else if (operation.Equals("salesforceGetUserInfo")) {
        actionHandler = new ActionHandlerGetUserInfo();
      } else if (operation.Equals("salesforceAuth")) {
        actionHandler = new ActionHandlerGetSessionInternal();
      } else if (operation.Equals("salesforceGetCustomReport")) {
        actionHandler = new ActionHandlerGetCustomReport();
      } else if (operation.Equals("salesforceGetUserAuthorizationURL")) {
        actionHandler = new ActionHandlerGetUserAuthorizationURL();
      } else if (operation.Equals("salesforceAbortJob")) {
        actionHandler = new ActionHandlerAbortJob();
      } else if (operation.Equals("salesforceCloseJob")) {
        actionHandler = new ActionHandlerCloseJob();
      } else if (operation.Equals("salesforceCreateBatch")) {
        actionHandler = new ActionHandlerCreateBatch();
      } else if (operation.Equals("salesforceCreateJob")) {
        actionHandler = new ActionHandlerCreateJob();
      } else if (operation.Equals("salesforceGetBatch")) {
        actionHandler = new ActionHandlerGetBatch();
      } else if (operation.Equals("salesforceGetBatchResults")) {
        actionHandler = new ActionHandlerGetBatchResults();
      } else if (operation.Equals("salesforceGetJob")) {
        actionHandler = new ActionHandlerGetJob();
      } else if (operation.Equals("salesforceRefreshSession")) {
        actionHandler = new ActionHandlerRefreshSession();
      } else if (operation.Equals("salesforceadoDownloadAttachment")) {
        actionHandler = new ActionHandlerDownloadAttachmentQuery();
      } else if (operation.Equals("salesforceDescribeObject")) {
        actionHandler = new ActionHandlerDescribeObject();
      }else if (operation.Equals("salesforceadoQueryBatch")) {
        actionHandler = new ActionHandlerQueryBatchQuery();
      }  else if (operation.Equals("salesforceGetJobBatchIds")) {
        actionHandler = new ActionHandlerGetJobBatchIds();
      }else if (operation.Equals("salesforceConvertLead")) {
        actionHandler = new ActionHandlerConvertLead();
      }else if (operation.Equals("salesforceGetDeleted")) {
        actionHandler = new ActionHandlerGetDeleted();
      }else if (operation.Equals("salesforceGetUpdated")) {
        actionHandler = new ActionHandlerGetUpdated();
      }else if (operation.Equals("salesforceMerge")) {
        actionHandler = new ActionHandlerMerge();
      } else {
        throw new CSharpException("operation", "The operation [" + operation
                                  + "] has not been mapped.");
      }
      return actionHandler;
    }

    #endregion Common Utilities

    #region Command Execution Utilities

    /// <summary>
    /// Executes the command after necessary parameters have
    /// been set on the event arguments.
    /// </summary>
    /// <param name="action">IActionHandler handling the current action</param>
    /// <param name="evts">Events object</param>
    /// <param name="eventsArguments">Event arguments</param>
    /// <param name="headers">SOAP headers object</param>
    public static void ExecCommand(IActionHandler action,Events evts,
                                     EventArguments eventsArguments, SessionHeader headers) {
      ExecCommand(action, evts, eventsArguments, headers, 0);
    }

    /// <summary>
    /// Executes the command after necessary parameters have
    /// been set on the event arguments. Retries once after an invalid session.
    /// </summary>
    /// <param name="action">IActionHandler handling the current action</param>
    /// <param name="evts">Events object</param>
    /// <param name="eventsArguments">Event arguments</param>
    /// <param name="headers">SOAP headers object</param>
    /// <param name="iRetries">number of retries already made</param>
    private static void ExecCommand( IActionHandler action,
                                     Events evts,
                                     EventArguments eventsArguments,
                                     SessionHeader headers, int iRetries) {
      string sError;
      try {
        if (headers == null) { // No required outgoing headers necessary
          evts.TO(action, eventsArguments);
        } else {
          evts.KH(action, eventsArguments, headers);
        }
      } catch (CSharpException ex) {
        sError = CommonUtilities.mr(ex);
        var handled = false;
        // Only an expired session is retried, and only while iRetries is below MAX_ERROR_RETRIES
        // (1), so at most one reconnect and resend happens per call.
        if(sError.Contains("INVALID_SESSION_ID") && iRetries < MAX_ERROR_RETRIES)
        {
          // The retry runs only if DisconnectIds reports success; otherwise the original exception
          // is rethrown below unchanged.
          handled = EventUtilities.DisconnectIds(
                      0,
                      (EvdeFen.Sql.IDataConnection) evts.Wa("connection"),
                      evts,
                      eventsArguments);
          if(handled)
          {
            // The transaction identifier is set on the arguments again after reconnecting, before
            // the resend.
            EventUtilities.ReturnTransactionIdentifier(evts, eventsArguments);
            // The retry reuses the same event arguments, so any batch entries already set on them
            // are sent again; iRetries + 1 stops a second expired session from looping.
            Connector.ExecCommand(action, evts, eventsArguments, headers, iRetries + 1);
          }
        }
        if(!handled)
        {
          // Rethrowing with "throw ex" resets the stack trace to this method.
          throw ex;
        }
      }
    }

    /// <summary>
    /// Fills the LastResultInfo table with one row for each
    /// result parsed from the API response.
    /// </summary>
    /// <param name="results">Upsert results array</param>
    public void handleResult(ArrayList results) {
      /*
       * First pull out the Last Result Info table and set all index columns.
       */
      QG strArrptr = ((VirtualConnector) connection).w();
      ColumnInfo[] strArray = new ColumnInfo[1];
      strArray[0] = new ColumnInfo("Id", DATA_TYPE_STRING, 30);
      ColumnInfo[] resultInfoStrArray;
      try {
        // LastResultInfo is dropped and rebuilt with an Id column, so it only holds the results of
        // the latest call.
        strArrptr.t("LastResultInfo");
        strArrptr.i(strArray);
        resultInfoStrArray = strArrptr.g(null, null, "LastResultInfo");
      }catch(Exception ex) {
        throw new CSharpException("",Util.getException(ex));
      }
      /*
       * Create a hash map for each step in the create/update process.
       */
      for (int i=0; i<results.Count; i++) {
        EventArguments resultHash = bm.d();
        QXmlNode resultOperation =  (QXmlNode) results[i];
        string soapId = resultOperation.g("id");
        bool success = CommonUtilities.em(resultOperation.g("success"), false);
        resultHash.TH("Success", success ? "True" : "False");
        resultHash.TH("ErrorStatusCode", resultOperation.g("errors_statuscode"));
        resultHash.TH("ErrorMessage", resultOperation.g("errors_message"));
        // For a successful row, ErrorDescription tells whether the record was created or updated;
        // a missing "created" value counts as created. For a failed row it repeats the error
        // status code.
        if(success==true) {
          resultHash.TH("ErrorDescription", CommonUtilities.em(resultOperation.g("created"),true) ? "CREATED" : "UPDATED");
        } else {
          resultHash.TH("ErrorDescription", resultOperation.g("errors_statuscode"));
        }
        if (!CommonUtilities.eX(soapId)) {
          resultHash.TH("id", soapId);
        }
        try{
          strArrptr.b("LastResultInfo", resultHash);
        }catch(Exception ex) {
          throw new CSharpException("",Util.getException(ex));
        }
      }
    }
    #endregion Command execution utilities
    #region Common XML Utilities
    /// <summary>
    /// Creates the XML for the Create or Update Metadata call based on the columns, tableName and columnsList passed in.
    /// </summary>
    /// <param name="columns"></param>
    /// <param name="tableName"></param>
    /// <param name="columnsList"></param>
    /// <returns></returns>
    public string createMetadata(SqlCollection<SqlColumnDefinition> columns,string tableName,List<string> columnsList) {
      StringBuilder xml = new StringBuilder();
      xml.Append("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
      foreach (SqlColumnDefinition col in columns) {
        xml.Append("<metadata xsi:type=\"CustomField\">");
        // Custom field names are lower-cased and get the "__c" suffix; each name is collected so
        // createMetadataAdmin can grant the Admin profile access to it.
        var strCol = tableName + "." + col.ColumnName.ToLower() + "__c" ;
        columnsList.Add(strCol);
        CreateMetadataCore(strCol,col,xml);
        xml.Append("</metadata>");
      }
      xml.Append("</createMetadata>");
      return xml.ToString();
    }
    /// <summary>
    /// Sets the Readable and Editable properties of new columns to True.This function is only available for On Demand instances of Salesforce
    /// </summary>
    /// <param name="columnsList"></param>
    /// <returns></returns>
    public string createMetadataAdmin(List<string> columnsList) {
      StringBuilder xml = new StringBuilder();
      xml.Append("<updateMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
      xml.Append("<metadata xsi:type=\"Profile\">");
      xml.Append("<fullName>Admin</fullName>");
      foreach (string s in columnsList) {
        xml.Append("<fieldPermissions>");
        xml.Append("<editable>true</editable>");
        xml.Append("<field>" + s + "</field>");
        xml.Append("<readable>true</readable>");
        xml.Append("</fieldPermissions>");
      }
      xml.Append("</metadata>");
      xml.Append("</updateMetadata>");
      return xml.ToString();
    }
    public void CreateMetadataCore(string strName,SqlColumnDefinition col,StringBuilder xml) {
      // Custom objects cannot have user-defined primary keys, so any key column is refused here.
      // This means the externalId branch below is never reached.
      if(col.IsKey) {
        throw new CSharpException(500.ToString(), "You can not deifine a column as Primary Key for a custom object.Instead you can use the 'Id column autogenerated by Salesforce." );
      }
      string strCol = "";
      try {
        strCol = TypeConverter(col.GetDataTypeAsRSBType());
      } catch (Exception t) {
        throw new CSharpException(500.ToString(), CommonUtilities.mr(t));
      }
      xml.Append("<fullName>" + strName + "</fullName>");
      xml.Append("<label>" + col.ColumnName + "</label>");
      xml.Append("<type>" + strCol + "</type>");
      if(!CommonUtilities.eX(col.DefaultValue)) {
        xml.Append("<defaultValue>"+col.DefaultValue+"</defaultValue>");
      }
      if(!col.IsNullable) {
        xml.Append("<required>true</required>");
      }
      if(col.IsKey) {
        xml.Append("<externalId>true</externalId>");
      }
      if(strCol.Equals("Number")) {
        // Without a column size, a Number gets precision 18 and scale 0. With a size set, the
        // column's own scale is used, which may be empty.
        string strSize = CommonUtilities.eX(col.ColumnSize) ? "18" : col.ColumnSize;
        string strScale = CommonUtilities.eX(col.ColumnSize) ? "0" : col.Scale;
        xml.Append("<precision>" + strSize + "</precision>");
        xml.Append("<scale>" + strScale + "</scale>");
      } else {
        if(!CommonUtilities.eX(col.ColumnSize)) {
          xml.Append("<length>"+col.ColumnSize+"</length>");
        }
      }
    }
    /// <summary>
    /// Using the type information obtained from GetDataType and verifying this is a supported type for an Upsert column that can be added via the API.
    /// </summary>
    /// <param name="strSourceType"></param>
    /// <returns></returns>
    public string TypeConverter(string strSourceType) {
      // Only int, long, double and decimal become Number and datetime becomes DateTime; every
      // other type, including date and bool, becomes Text.
      if(CommonUtilities.ey(strSourceType,"int")||CommonUtilities.ey(strSourceType,"long")||CommonUtilities.ey(strSourceType,"double")||CommonUtilities.ey(strSourceType,"decimal")) {
        return "Number";
      } else if(CommonUtilities.ey(strSourceType,"datetime")) {
        return "DateTime";
      } else {
        return "Text";
      }
    }
    /// <summary>
    /// Creates the JSON report metadata used to run a custom report with the given filter.
    /// </summary>
    /// <param name="strReportFilter">the report filter passed in the sql query</param>
    /// <returns></returns>
    public string createReportMetadata(string strReportFilter) {
      List<string> lstWhereClauses = new List<string>();
      StringBuilder arrWhereFlow = new StringBuilder();
      // The filter is parsed as the WHERE and ORDER BY of a dummy SELECT, so it must be valid text
      // after "Select * from foo".
      SqlParser queryParser = SqlParser.Parse("Select * from foo " + strReportFilter);
      SqlQueryStatement stmt;
      if (queryParser == null || queryParser.GetStatement() == null) {
        throw JmH.d("500", "Failed to parse report filter [{0}].", new object[] { strReportFilter });
      }
      stmt = queryParser.GetSelect();
      // Builds the filter list and the boolean logic in one pass, so the numbers in the logic
      // refer to list positions.
      BuildReportMetadataCore((SqlExpression) stmt.GetCriteria(),lstWhereClauses,arrWhereFlow);
      StringBuilder strReport = new StringBuilder();
      StringBuilder strWhereClause = new StringBuilder();
      strReport.Append("{\"reportMetadata\" : {\"hasDetailRows\" : true,\"hasRecordCount\" : true,");
      // Only the first ORDER BY column is used for the report sort.
      if(stmt.GetOrderBy().Size() > 0) {
        strReport.Append("\"sortBy\" : [{\"sortColumn\" : \"" + stmt.GetOrderBy().Get(0).GetResolvedColumnName() + "\",\"sortOrder\" : \"" + stmt.GetOrderBy().Get(0).GetOrder().ToString() + "\"}],");
      }
      strReport.Append("\"reportFilters\" : [");
      foreach(string str in lstWhereClauses) {
        strWhereClause.Append(strWhereClause.Length == 0 ? str : ("," + str));
      }
      strReport.Append(strWhereClause.ToString() + "],\"reportBooleanFilter\" : \"" + arrWhereFlow.ToString() + "\"}}");
      return strReport.ToString();
    }
    /// <summary>
    /// Walks the parsed filter expression to build the report filters and the boolean filter logic.
    /// </summary>
    /// <param name="exp"></param>
    /// <param name="strWheres"></param>
    /// <param name="strReportFlow"></param>
    protected internal void BuildReportMetadataCore(SqlExpression exp,List<string> strWheres,StringBuilder strReportFlow) {
      if (exp is SqlCondition) {
        SqlCondition cond = (SqlCondition)exp;
        SqlLogicalOperator op = cond.GetLogicOp();
        // Only AND and OR nodes are walked; any other logical node adds nothing to the filters or
        // the logic.
        if (op == SqlLogicalOperator.And || op == SqlLogicalOperator.Or) {
          strReportFlow.Append("(");
          BuildReportMetadataCore(cond.GetLeft(), strWheres,strReportFlow);
          strReportFlow.Append( " " + op.ToString().ToUpper() + " ");
          BuildReportMetadataCore(cond.GetRight(), strWheres,strReportFlow);
          strReportFlow.Append(")");
        }
      } else if (exp is SqlCriteria) {
        SqlCriteria cri = (SqlCriteria)exp;
        SqlColumn col = (SqlColumn)cri.GetLeft();
        SqlValueExpression v = (SqlValueExpression)cri.GetRight();
        string strOp = GetDataOpForReportOp(cri.GetOperatorAsString());
        // A SQL NULL becomes a JSON null; other values are quoted as strings without escaping.
        string strValue = v.Evaluate().GetValueAsString(null) == null ? "null" : "\"" + v.Evaluate().GetValueAsString(null) + "\"";
        strWheres.Add("{\"value\" :" + strValue + ",\"operator\":\"" + strOp + "\",\"column\" : \"" + col.GetColumnName().ToUpper() + "\"}");
        // Each condition is referred to by its 1-based place in the filter list. Example: "a=1 AND
        // (b=2 OR c=3)" gives "(1 AND (2 OR 3))".
        strReportFlow.Append(strWheres.Count);
      }
    }
    /// <summary>
    /// Converts the SQL operator to a operator that can be interpretted by Salesforce report metadata
    /// </summary>
    /// <param name="strOp"></param>
    /// <returns></returns>
    protected internal string GetDataOpForReportOp(string strOp) {
      if (strOp.Equals("=")) {
        return("equals");
      } else if (strOp.Equals("!=")) {
        return ("notEqual");
      } else if (strOp.Equals("<")) {
        return ("lessThan");
      } else if (strOp.Equals(">")) {
        return ("greaterThan");
      } else if (strOp.Equals("<=")) {
        return ("lessOrEqual");
      } else if (strOp.Equals(">=")) {
        return ("greaterOrEqual");
      } else {
        // Unmapped operators are passed through unchanged.
        return strOp;
      }
    }
    #endregion Common XML Utilities

    #region Bulk Query support

    /// <summary>
    /// Runs the current INSERT/UPDATE/UPSERT/DELETE ... SELECT statement in batches
    /// with the action handler of the given operation.
    /// </summary>
    /// <param name="operation">operation of the action handler to use</param>
    /// <param name="headers">SOAP headers object</param>
    /// <returns>boolean flag to indicate if the query is a bulk DML query.</returns>
    public bool startBulkOperation(string operation, SessionHeader headers) {
      bool retV = false;
      string streamu;
      StatementType statementType = getType();
      string strTableName = getTableName();
      // Only INSERT, UPDATE, UPSERT or DELETE ... SELECT with a source table is handled here;
      // false tells the caller to run the statement another way.
      if (statementType != StatementType.UNKNOWN && !CommonUtilities.eX(strTableName)) {
        retV = true;
        if(statementType == StatementType.INSERT) {
          streamu = query.GetOriginal();
          // An INSERT whose text names [externalidcolumn] is run as an upsert with the upsert
          // handler.
          if(streamu.ToLower().Contains("[externalidcolumn]")) {
            operation = "salesforceUpsertRow";
            statementType = StatementType.UPSERT;
          }
        }
        doBulkDMLQuery(strTableName, statementType, operation, headers);
      }
      return retV;
    }

    /// <summary>
    /// For every batch that we are inserting or updating or deleting perform the full actions.
    /// </summary>
    /// <param name="tableName">Table Name</param>
    /// <param name="sqlType">Type of query - Insert/Update/Delete</param>
    /// <param name="operation">operation of the action handler to use</param>
    /// <param name="headers">SOAP headers object</param>
    public void doBulkDMLQuery(string tableName, StatementType sqlType, string operation, SessionHeader headers) {
      string actionName = "";
      QG queryU;
      int iBatchEntryNo;
      SqlCollection<SqlColumn> cols;
      string[] strCols;
      string[] strParams;
      ColumnInfo colInfo;
      string strACM;
      EventArguments[] rows;
      ColumnInfo[] colInfoArray;
      if (sqlType == StatementType.INSERT) {
        actionName = "insert";
      } else if (sqlType == StatementType.UPDATE) {
        actionName = "update";
      } else if (sqlType == StatementType.UPSERT) {
        actionName = "upsert";
      } else if (sqlType == StatementType.DELETE) {
        actionName = "delete";
      }
      queryU = ((VirtualConnector) connection).w();
      rows = null;
      try {
        rows = queryU.o(tableName);
      } catch(Exception eh) {
        throw new CSharpException("",Util.getException(eh));
      }
      bool bAllOrNone = CommonUtilities.em(connection.GetConnectionProperty("allornone"),false);
      int iLimit = 200;
      if (!CommonUtilities.eX(connection.GetConnectionProperty("batchsize"))) {
        int testVal = CommonUtilities.ew(connection.GetConnectionProperty("batchsize"));
        // The batch size setting can only lower the limit of 200; 0, negative values and values of
        // 200 or more leave it at 200.
        if (testVal > 0 && testVal < 200) {
          iLimit = testVal;
        }
      }
      iBatchEntryNo = 0;
      // With AllOrNone on, SOAP errors are thrown; otherwise failures are reported per row.
      eventArguments.TH("throwsoaperrors", bAllOrNone.ToString().ToLower());//ThrowSoapErrors
      newRows.Clear();
      // The AllOrNone connection property can only be set if you are creating less than 200 records.
      if((bAllOrNone == true) && rows.Length > 200) {
        throw new mu("The AllOrNone connection property cannot be used when " + actionName + "ing more than 200 records at a time. Please set AllOrNone to false.");
      }
      if(rows.Length > 0) {
        for(int k=0; k<rows.Length; k++) {
          EventArguments strRow = rows[k];
          List<string> setColumns = new List<string>();
          cols = getTableColumns();
          strCols = new string[cols.Size()];
          strParams = new string[strCols.Length];
          for (int i = 0; i < strCols.Length; i++) {
            SqlColumn c = cols.Get(i);
            strCols[i] = c.GetColumnName();
            strParams[i] = CommonUtilities.aO(strCols[i]);
          }
          // The "new:*" and "id" requests are added once, when the first entry of a batch is
          // built.
          if (iBatchEntryNo == 0) {
            eventArguments.Fm("new:*");
            eventArguments.Fm("id"); //We need this to bring back the row/record IDs as a part of the response if the user has not specified this column.
          }
          // cycle columns
          for (int i = 0; i < strCols.Length; i++) {
            string strN = strCols[i].ToLower();
            string strValue = strRow.FO(strParams[i]);
            colInfoArray = getColumnInfo();
            if (!CommonUtilities.eX(strValue)) {
              colInfo = this.findColumn(colInfoArray,strN);
              if (colInfo != null) {
                strValue = formatColumnValue(colInfo,strValue);
                if(strValue != null) {
                  // For update and delete the id selects the record and goes to the plain "id"
                  // key, not into the "new:" values.
                  if((sqlType == StatementType.UPDATE || sqlType == StatementType.DELETE) && strN.Equals("id")) {
                    eventArguments.OO("id", strValue,iBatchEntryNo);
                    setColumns.Add("id");
                  } else if(sqlType == StatementType.UPSERT && strN.Equals("externalidcolumn")) {
                    eventArguments.TH("externalidcolumn", strValue);
                  } else {
                    eventArguments.OO("new:"+strN, strValue,iBatchEntryNo);
                    setColumns.Add(strN);
                    // An empty formatted value is also flagged null so the field is cleared
                    // instead of being sent as an empty string.
                    if(strValue.Equals("")) {
                      eventArguments.OO("null:"+strN, "true",iBatchEntryNo);
                    }
                  }
                }
              } else if(isJoinColumn(strN)) {
                string strTL = crd.l(strN, 0,strN.IndexOf('.'));
                string  strTC = crd.J(strN,strTL.Length+1);
                eventArguments.OO("new:"+strTL, string.Format("<{0}>{1}</{0}>", CommonUtilities.eF(strTC), CommonUtilities.ar(strValue)),iBatchEntryNo);
                setColumns.Add(strN);
              }
            }
          }
          // For update, upsert and delete, every target column left unset on this row is sent as
          // empty and flagged null, so a missing source value clears the field rather than keeping
          // its old content. Inserts skip this and leave unset fields to their defaults.
          if(sqlType != StatementType.INSERT) {
            for (int i = 0; i < strCols.Length; i++) {
              string strN = strCols[i];
              strACM = strN.ToLower();
              // The external id column only names the match field for upsert and is never written
              // as a value.
              if(!setColumns.Contains(strACM)&&!strACM.Equals("externalidcolumn")) {
                eventArguments.OO("new:"+strACM, "",iBatchEntryNo);
                eventArguments.OO("null:"+strN, "true",iBatchEntryNo);
              }
            }
          }
          iBatchEntryNo++;
          // A full batch is sent as soon as iLimit rows are collected and numbering restarts at 0;
          // its row entries are then cleared, so a later batch sends only its own rows. Example: 450
          // rows with a limit of 200 go out as 200, 200 and a final 50.
          if (iBatchEntryNo == iLimit) {
            eventArguments.TH("connectionobject", connectionObject);
            // Every row of an update or delete batch must carry an id, so the count of "id"
            // entries has to equal the number of rows in the batch; a single missing id fails the
            // whole batch before it is sent.
            if((actionName.Equals("update") || actionName.Equals("delete")) && eventArguments.FX("id") != iBatchEntryNo) {
              throw new CSharpException("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
            }
            ExecCommand(getActionHandler(operation), events,eventArguments, headers);
            iBatchEntryNo = 0;
            foreach (string name in eventArguments.WV()) {
              if (name.StartsWith("new:") || name.StartsWith("null:") || name.Equals("id")) {
                eventArguments.Remove(name);
              }
            }
          }
        }
        // Sends the last partial batch; with exactly a multiple of iLimit rows this count is 0 and
        // nothing more is sent.
        if(iBatchEntryNo > 0) {
          eventArguments.TH("connectionobject", connectionObject);
          // Validate all the rows we are updating or deleting have the id column set.
          if((actionName.Equals("update") || actionName.Equals("delete")) && eventArguments.FX("id") != iBatchEntryNo) {
            throw new CSharpException("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
          }
          ExecCommand(getActionHandler(operation), events,eventArguments, headers);
        }
      }
      // The temporary source table is dropped once all batches are sent; this is skipped if a send
      // throws.
      try {
        queryU.t(tableName);
      } catch(Exception tn) {
        throw new CSharpException("",Util.getException(tn));
      }
    }

    /// <summary>
    /// Runs the current INSERT/UPDATE/UPSERT/DELETE ... SELECT statement through the Bulk API:
    /// creates a job, sends the rows in XML or CSV batches, records the batch ids and closes the job.
    /// </summary>
    /// <param name="headers">SOAP headers object</param>
    /// <returns>boolean flag to indicate if the query is a bulk DML query.</returns>
    protected internal bool executeBulkApiQuery(SessionHeader headers) {
      bool retV = false;
      string original = query.GetOriginal();
      string action = "";
      StatementType statementType = getType();
      string tempTableName = getTableName();
      if (statementType == StatementType.UNKNOWN || CommonUtilities.eX(tempTableName)) {
        return retV;
      }
      if (statementType == StatementType.INSERT) {
        action = "insert";
        if (original.ToLower().Contains("[externalidcolumn]")) {
          action = "upsert";
        }
      } else if (statementType == StatementType.UPDATE) {
        action = "update";
      } else if (statementType == StatementType.DELETE) {
        action = "delete";
      } else if (statementType == StatementType.UPSERT) {
        action = "upsert";
      }
      EvdeFen.Sql.IDataConnection conn = (EvdeFen.Sql.IDataConnection) events.Wa("connection");
      QG queryU = ((VirtualConnector) connection).w();
      int iLimit = BATCH_SIZE;
      if (!CommonUtilities.eX(conn.GetConnectionProperty("batchsize"))) {
        int testVal = CommonUtilities.ew(conn.GetConnectionProperty("batchsize"));
        // As with row batches, the setting can only lower BATCH_SIZE (5000); 0, negatives and
        // larger values are ignored.
        if (testVal > 0 && testVal < BATCH_SIZE) {
          iLimit = testVal;
        }
      }
      retV = true;
      string objectName = query.GetStatement().GetTableName();
      string externalIdColumn = "";
      // Upsert matches on "id" unless a row carries an externalidcolumn value, which then replaces
      // it.
      if (action.Equals("upsert")) {
        externalIdColumn = "id";
      }
      StringBuilder batch = new StringBuilder();
      ArrayList batches = new ArrayList();
      ColumnInfo[] colInfoArray = getColumnInfo();
      EventArguments[] rows = null;
      try {
        rows = queryU.o(tempTableName);
      } catch (Exception ex) {
        throw new CSharpException("", Util.getException(ex));
      }
      SqlCollection<SqlColumn> sourceCols = getSelectColumns();
      SqlCollection<SqlColumn> targetCols = getTableColumns();

      // Content type sent to the API and the format the batch is written in
      string contentType = "XML";
      string format = "XML";
      string sContentType = conn.GetConnectionProperty("BulkAPIContentType");
      if (!CommonUtilities.eX(sContentType)) {
        if (sContentType.ToLower().Equals("xml")) {
          contentType = "XML";
          format = "XML";
        } else if (sContentType.ToLower().Equals("zip_xml")) {
          contentType = "ZIP_XML";
          format = "XML";
        } else if (sContentType.ToLower().Equals("csv")) {
          contentType = "CSV";
          format = "CSV";
        } else if (sContentType.ToLower().Equals("zip_csv")) {
          contentType = "ZIP_CSV";
          format = "CSV";
        }
      }
      // Source and target columns are paired by position, so their counts must match.
      if (sourceCols.Size() != targetCols.Size()) {
        throw new CSharpException("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query.");
      }

      // CSV header line with the writable columns
      StringBuilder csvHeader = new StringBuilder();
      if (format.Equals("CSV")) {
        for (int i = 0; i < targetCols.Size(); i++) {
          string colName = targetCols.Get(i).GetColumnName();
          ColumnInfo colInfo = this.findColumn(colInfoArray, colName.ToLower());
          // Read-only columns are left out unless they are keys; columns without metadata are
          // kept. The CSV rows below apply the same rule so headers and values line up.
          if (colInfo == null || !colInfo.GetIsReadonly() || colInfo.GetIsKey()) {
            // The comma depends on the position i, not on whether an earlier column was written,
            // so a skipped first column yields a leading comma; the row values use the same rule.
            if (i > 0) {
              csvHeader.Append(",");
            }
            csvHeader.Append(colName);
          }
        }
        batch.Append(csvHeader);
        batch.Append("\r\n");
      }

      newRows.Clear();
      if (rows.Length > 0) {
        int iBatchEntryNo = 0;
        if (format.Equals("XML")) {
          batch.Append("<" + objectName + ">");
        }
        for (int r = 0; r < rows.Length; r++) {
          iBatchEntryNo++;
          if (format.Equals("XML")) {
            batch.Append("<Row>");
          }
          for (int i = 0; i < sourceCols.Size(); i++) {
            string sourceName = sourceCols.Get(i).GetColumnName();
            string colName = targetCols.Get(i).GetColumnName();
            ColumnInfo colInfo = this.findColumn(colInfoArray, colName.ToLower());
            if (colInfo == null || !colInfo.GetIsReadonly() || colInfo.GetIsKey()) {
              string strValue = rows[r].FO(sourceName);
              if (!CommonUtilities.eX(strValue)) {
                strValue = formatColumnValue(colInfo, strValue);
              } else {
                strValue = null;
              }
              // The externalidcolumn value is taken as the job's match field and is not written
              // into the row.
              if (colName.ToLower().Equals("externalidcolumn")) {
                externalIdColumn = strValue;
              } else if (format.Equals("XML")) {
                // A value is written as explicit nil only when the row carries a "null:" flag for
                // the source column; other empty values are left out, so the field is not changed.
                if (strValue == null && rows[r].FO("null:" + sourceName) != null) {
                  batch.Append("<" + colName + " xsi:nil=\"true\"/>");
                } else if (!CommonUtilities.eX(strValue)) {
                  batch.Append("<" + colName + ">" + CommonUtilities.ar(strValue) + "</" + colName + ">");
                }
              } else if (format.Equals("CSV")) {
                if (i > 0) {
                  batch.Append(",");
                }
                if (strValue == null && rows[r].FO("null:" + sourceName) != null) {
                  // "#N/A" is the Bulk API CSV marker for setting a field to null.
                  batch.Append("#N/A");
                } else if (!CommonUtilities.eX(strValue)) {
                  batch.Append(JG.e(strValue));
                }
              }
            }
          }
          if (format.Equals("XML")) {
            batch.Append("</Row>");
          } else if (format.Equals("CSV")) {
            batch.Append("\r\n");
          }
          if (iBatchEntryNo == iLimit) {
            if (format.Equals("XML")) {
              batch.Append("</" + objectName + ">");
            }
            batches.Add(batch.ToString());
            // After a full batch the builder is reset and the next batch gets its root element or
            // CSV header again.
            batch.Length = 0;
            if (format.Equals("XML")) {
              batch.Append("<" + objectName + ">");
            } else if (format.Equals("CSV")) {
              batch.Append(csvHeader);
              batch.Append("\r\n");
            }
            iBatchEntryNo = 0;
          }
        }
        // In XML a batch holding only the opening root element has no rows and is not sent. In CSV
        // the final batch is always added, so a header-only batch goes out when the row count is
        // an exact multiple of the limit.
        if (format.Equals("XML") && !batch.ToString().Equals("<" + objectName + ">")) {
          batch.Append("</" + objectName + ">");
          batches.Add(batch.ToString());
        } else if (format.Equals("CSV")) {
          batches.Add(batch.ToString());
        }
      }

      string concurrencyMode = "Parallel";
      string sConcurrencyMode = conn.GetConnectionProperty("BulkAPIConcurrencyMode");
      if (!CommonUtilities.eX(sConcurrencyMode) && "serial".Equals(sConcurrencyMode.ToLower())) {
        concurrencyMode = "Serial";
      }
      eventArguments.TH("ObjectName", objectName);
      eventArguments.TH("Action", action);
      eventArguments.TH("ConcurrencyMode", concurrencyMode);
      eventArguments.TH("ContentType", contentType);
      eventArguments.TH("ExternalIdColumn", externalIdColumn);
      newRows.Clear();
      ExecCommand(new ActionHandlerCreateJob(), events, eventArguments, headers);
      // Job creation writes its response into newRows, so an empty list means no job id came back.
      if (newRows.Count == 0) {
        throw new mu("Unable to create a job for the batch!");
      }
      string jobId = ((QXmlNode) newRows[0]).g("id");
      if (batches.Count > 0) {
        newRows.Clear();
        ArrayList batchIds = new ArrayList();
        for (int b = 0; b < batches.Count; b++) {
          eventArguments.TH("id", jobId);
          eventArguments.TH("aggregate", (string) batches[b]);
          eventArguments.TH("contenttype", contentType);
          eventArguments.TH("temporarydirectory", conn.GetConnectionProperty("temporarydirectory"));
          ExecCommand(new ActionHandlerCreateBatch(), events, eventArguments, headers);
          // Each batch call replaces newRows, so index 0 holds the id of the batch just created.
          batchIds.Add(((QXmlNode) newRows[0]).g("id"));
        }
        eventArguments.TH("jobid", jobId);
        // After the loop newRows holds only the last batch's response, so "batchid" names the last
        // batch of the job.
        eventArguments.TH("batchid", ((QXmlNode) newRows[0]).g("id"));

        // Remember the batches of the job in a temporary table
        string infoTable = "Info#TEMP";
        try {
          // Info#TEMP is dropped and rebuilt, so it only holds the batches of the latest job.
          queryU.t(infoTable);
        } catch (Exception ex) {
          throw new CSharpException("", Util.getException(ex));
        }
        ColumnInfo[] infoColumns = new ColumnInfo[3];
        infoColumns[0] = new ColumnInfo("BatchId", DATA_TYPE_STRING, 30);
        infoColumns[1] = new ColumnInfo("JobId", DATA_TYPE_STRING, 30);
        infoColumns[2] = new ColumnInfo("TableName", DATA_TYPE_STRING, 255);
        try {
          queryU.k(infoTable, infoColumns);
        } catch (Exception ex) {
          throw new CSharpException("", Util.getException(ex));
        }
        try {
          for (int b = 0; b < batchIds.Count; b++) {
            EventArguments infoRow = bm.d();
            infoRow.TH("batchid", (string) batchIds[b]);
            infoRow.TH("jobid", jobId);
            infoRow.TH("tablename", objectName);
            queryU.b(infoTable, infoRow);
          }
        } catch (Exception ex) {
          throw new CSharpException("", Util.getException(ex));
        }
      }
      try {
        // The source table is dropped before the job is closed; a failure in either step is
        // rethrown as a driver exception.
        queryU.t(tempTableName);
        eventArguments.TH("id", jobId);
        ExecCommand(new ActionHandlerCloseJob(), events, eventArguments, headers);
      } catch (Exception ex) {
        throw new CSharpException("", Util.getException(ex));
      }
      return retV;
    }

    #endregion Bulk Insert/Update/Delete support.

    #region SQL Parsing Utilities
    /// <summary>
    /// Check whether the column name refers to a column of a related object (relation__r.column).
    /// </summary>
    /// <param name="colName"></param>
    /// <returns></returns>
    public static bool isJoinColumn(string colName) {
      bool isJoin = false;
      if (colName != null) {
        colName = colName.ToLower();
        // A join column needs text before "__r.", its first dot right after "__r", and at least
        // one character after that dot. Example: "account__r.name" qualifies, "__r.name" and
        // "a.b__r.c" do not.
        isJoin = colName.IndexOf("__r.") > 0 && colName.IndexOf("__r.") + 3 == colName.IndexOf(".") && colName.Length > colName.IndexOf(".") + 1;
      }
      return isJoin;
    }

    /// <summary>
    /// Get the column information of the table of the current statement.
    /// </summary>
    /// <returns></returns>
    protected internal ColumnInfo[] getColumnInfo() {
      SqlTable table = query.GetStatement().GetTable();
      return QQ.U(connection, table.GetCatalog(), table.GetSchema(), table.GetName());
    }

    /// <summary>
    /// Get the type of the INSERT/DELETE/UPDATE/UPSERT ... SELECT statement.
    /// </summary>
    /// <returns></returns>
    protected internal StatementType getType() {
      StatementType type = StatementType.UNKNOWN;
      if (query.GetInsert() != null && query.GetInsert().GetSelect() != null) {
        type = StatementType.INSERT;
      } else if (query.GetDelete() != null && query.GetDelete().GetSelect() != null) {
        type = StatementType.DELETE;
      } else if (query.GetUpdate() != null && query.GetUpdate().GetSelect() != null) {
        type = StatementType.UPDATE;
      } else if (query.GetUpsert() != null && query.GetUpsert().GetSelect() != null) {
        type = StatementType.UPSERT;
      }
      return type;
    }

    /// <summary>
    /// Get the name of the table selected from in the INSERT/DELETE/UPDATE/UPSERT ... SELECT statement.
    /// </summary>
    /// <returns></returns>
    protected internal string getTableName() {
      string tableName = null;
      if (query.GetInsert() != null && query.GetInsert().GetSelect() != null) {
        tableName = query.GetInsert().GetSelect().GetTableName();
      } else if (query.GetDelete() != null && query.GetDelete().GetSelect() != null) {
        tableName = query.GetDelete().GetSelect().GetTableName();
      } else if (query.GetUpdate() != null && query.GetUpdate().GetSelect() != null) {
        tableName = query.GetUpdate().GetSelect().GetTableName();
      } else if (query.GetUpsert() != null && query.GetUpsert().GetSelect() != null) {
        tableName = query.GetUpsert().GetSelect().GetTableName();
      }
      return tableName;
    }

    /// <summary>
    /// Get the columns of the SELECT part of the INSERT/DELETE/UPDATE/UPSERT ... SELECT statement.
    /// </summary>
    /// <returns></returns>
    protected internal SqlCollection<SqlColumn> getSelectColumns() {
      SqlCollection<SqlColumn> columns = null;
      if (query.GetInsert() != null && query.GetInsert().GetSelect() != null) {
        columns = query.GetInsert().GetSelect().GetColumns();
      } else if (query.GetDelete() != null && query.GetDelete().GetSelect() != null) {
        columns = query.GetDelete().GetSelect().GetColumns();
      } else if (query.GetUpdate() != null && query.GetUpdate().GetSelect() != null) {
        columns = query.GetUpdate().GetSelect().GetColumns();
      } else if (query.GetUpsert() != null && query.GetUpsert().GetSelect() != null) {
        columns = query.GetUpsert().GetSelect().GetColumns();
      }
      return columns;
    }

    /// <summary>
    /// Get the target columns of the INSERT/UPDATE/UPSERT statement, or the selected columns of the DELETE statement.
    /// </summary>
    /// <returns></returns>
    protected internal SqlCollection<SqlColumn> getTableColumns() {
      SqlCollection<SqlColumn> columns = null;
      if (query.GetInsert() != null) {
        columns = query.GetInsert().GetColumns();
      } else if (query.GetUpdate() != null) {
        columns = query.GetUpdate().GetColumns();
      } else if (query.GetUpsert() != null) {
        columns = query.GetUpsert().GetColumns();
      } else if (query.GetDelete() != null && query.GetDelete().GetSelect() != null) {
        columns = query.GetDelete().GetSelect().GetColumns();
      }
      return columns;
    }

    /// <summary>
    /// Get the column information of the given table.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    protected internal ColumnInfo[] getTableColumnInfo(string tableName) {
      return QQ.v(connection, tableName);
    }

    /// <summary>
    /// Get the connection object of the current connection.
    /// </summary>
    /// <returns></returns>
    protected internal string getConnectionObject() {
      return connection.GetConnectionProperty("connectionobject");
    }

    /// <summary>
    /// Query the meta data to see if the column passed in already is created in the current object.
    /// </summary>
    /// <param name="cols"></param>
    /// <param name="strColName"></param>
    /// <returns></returns>
    protected internal ColumnInfo findColumn(ColumnInfo[] cols,string strColName) {
      foreach(ColumnInfo col in cols) {
        string colName = col.GetColumnName();
        if(crd.P(colName,strColName)) {
          return col;
        }
      }
      return null;
    }
    /// <summary>
    /// Format the data based on the data type for that column. Only for Date and DateTime types, we need to do a datatype conversion.
    /// </summary>
    /// <param name="colInfo"></param>
    /// <param name="colValue"></param>
    /// <returns></returns>
    protected internal string formatColumnValue(ColumnInfo colInfo,string colValue) {
      if (colInfo!=null) {
        int iDataType = colInfo.GetDataType();
        // Only Date and DateTime values are reformatted, as yyyy-MM-dd and as ISO date-time with
        // offset; other types and columns without metadata pass through unchanged.
        switch (iDataType) {
          case DATA_TYPE_DATETIME:
            var mColValue = mY.V(colValue,false,true);
            colValue = mColValue.v(DATETIME_FORMAT);
            break;
          case DATA_TYPE_DATE:
            var mSColValue = mY.V(colValue,false,true);
            colValue = mSColValue.v(DATE_FORMAT);
            break;
        }
      }
      return colValue;
    }
    /// <summary>
    /// Check weather a query contains joins.
    /// </summary>
    /// <returns>Query contains join or not.</returns>
    protected internal bool hasJoins() {
      if (query.GetSelect() != null && query.GetSelect().GetJoins() != null && query.GetSelect().GetJoins().Size() > 0) {
        return true;
      } else {
        return false;
      }
    }
    /// <summary>
    /// Get the limit values from the select statement. The limit
    /// value is passed along to the API as the max. number of requested
    /// rows
    /// </summary>
    /// <returns>Limit of the query</returns>
    protected internal string GetMaxRows() {
      string val = "";
      SqlStatement statement = query.GetStatement();
      if (statement is SqlQueryStatement) {
        // A negative limit means none is set, so the result is empty; GetOffset below follows the
        // same rule.
        if (statement is SqlSelectStatement && ((SqlQueryStatement)statement).GetLimit() >= 0) { // Limit
          val = ""+((SqlQueryStatement)statement).GetLimit();
        }
      }
      return val;
    }
    /// <summary>
    /// Get the Offset values from the select statement. The
    /// offset value is passed along to the API as the starting start
    /// column
    /// </summary>
    /// <returns>Offset of the query</returns>
    protected internal string GetOffset() {
      string val = "";
      SqlStatement statement = query.GetStatement();
      if (statement is SqlQueryStatement) {
        if(statement is SqlSelectStatement && ((SqlQueryStatement)statement).GetOffset() >= 0) { // Offset
          val = ""+((SqlQueryStatement)statement).GetOffset();
        }
      }
      return val;
    }

    /// <summary>
    /// Get extra information of a column, falling back to the "OTHER:" entry.
    /// </summary>
    /// <param name="colInfo"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string getColumnExtraInfo(ColumnInfo colInfo, string key) {
      string info = colInfo.GetExtraInfo(key);
      // Falls back to the "OTHER:"-prefixed key when the plain key is absent.
      if (info == null) {
        info = colInfo.GetExtraInfo("OTHER:" + key);
      }
      return info;
    }
    #endregion SQL Parsing Utilities
    #region SQL Sever adhoc methods
    protected internal void joePass() {
      var bulkUtils = new QueryUtilities(connection, query.GetStatement());
      var ql = bulkUtils.Z();
      var kvs = ql.M();
      while(kvs.FF()) {
        var sKey = (string) kvs.FW();
        var sVal = ql.U(sKey);
        eventArguments.TH("new:"+sKey, sVal);
      }
    }
    #endregion SQL sever methods
  }
}
