/*
 * Builds data-contract XML fragments from SQL column data: attribute lists for an entity,
 * alternate-key attribute lists, generic request parameters, and state-change or close requests. E
 * and w walk the columns and read each value from the row, or, when the row is null, from the
 * column's literal value expression. They pass each value to BuildAttribute, except that w sends
 * lookup-style and party-list columns through BuildReference. BuildAttribute and O both depend on
 * ResolveType, which turns a source data type into a schema type name, a namespace and the value
 * markup. The class keeps its state only in static read-only templates, so calls share nothing.
 */
using System;

using EvdeFen.Sql;

namespace brabetix {
  class HCR {
    /// <summary>
    /// The format has millisecond precision, and ResolveType appends "Z" to it only for values it
    /// converts with toUtc set.
    /// </summary>
    private static readonly string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";
    /// <summary>
    /// Slot {0} takes the attribute key and slot {1} takes a ready-made value element, either
    /// TypedValueTemplate output or NilValue.
    /// </summary>
    private static readonly string KeyValuePairTemplate =
"\n               <b:KeyValuePairOfstringanyType>\n                  <c:key>{0}</c:key>{1}\n               </b:KeyValuePairOfstringanyType>";
    /// <summary>
    /// Slot {0} is the type name and {1} is the namespace bound to prefix d, both from ResolveType.
    /// Slot {2} is the value markup, which may already hold nested elements.
    /// </summary>
    private static readonly string TypedValueTemplate =
"\n                  <c:value i:type=\"d:{0}\" xmlns:d=\"{1}\">{2}</c:value>";
    private static readonly string NilValue = "\n                  <c:value i:nil=\"true\" />";
    private static readonly string NilName = "<b:Name i:nil=\"true\"/>";
    private static readonly string NameTemplate = "<b:Name>{0}</b:Name>";
    /// <summary>
    /// The slots are not in document order. {1} is the Id, {0} is the LogicalName and {2} is either
    /// NilName or NameTemplate output.
    /// </summary>
    private static readonly string EntityReferenceTemplate =
"\n                  <b:EntityReference>\n                    <b:Id>{1}</b:Id>\n                    <b:LogicalName>{0}</b:LogicalName>\n                    {2}\n                  </b:EntityReference>";
    /// <summary>
    /// O uses this for the RelatedEntities parameter. Slot {1} is the parameter type in prefix b,
    /// and {2} is the joined EntityReference elements.
    /// </summary>
    private static readonly string TypedKeyValuePairTemplate =
"\n               <b:KeyValuePairOfstringanyType>\n                 <c:key>{0}</c:key>\n                 <c:value i:type=\"b:{1}\">                     {2}\n                 </c:value>\n               </b:KeyValuePairOfstringanyType>";
    private static readonly string KeyAttributesTemplate =
"              <a:KeyAttributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" xmlns:d=\"http://schemas.microsoft.com/xrm/7.1/Contracts\">\n                 {0}              </a:KeyAttributes>";
    /// <summary>
    /// The slots are {0} entity logical name, {1} id, {2} state value and {3} status value. M falls
    /// back to this template when no close request applies.
    /// </summary>
    private static readonly string SetStateTemplate =
"              <c:OrganizationRequest i:type=\"d:SetStateRequest\" xmlns:d=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n                <a:Parameters>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>EntityMoniker</b:key>\n                    <b:value i:type=\"a:EntityReference\">\n                      <a:Id>{1}</a:Id>\n                      <a:LogicalName>{0}</a:LogicalName>\n                      <a:Name i:nil=\"true\" />\n                    </b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>State</b:key>\n                    <b:value i:type=\"a:OptionSetValue\">\n                      <a:Value>{2}</a:Value>\n                    </b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>Status</b:key>\n                    <b:value i:type=\"a:OptionSetValue\">\n                      <a:Value>{3}</a:Value>\n                    </b:value>\n                  </a:KeyValuePairOfstringanyType>\n                </a:Parameters>\n                <a:RequestId i:nil=\"true\" />\n                <a:RequestName>SetState</a:RequestName>\n              </c:OrganizationRequest>\n";
    /// <summary>
    /// Slot {2} appears twice, in the request type and in RequestName, so passing "Win" yields
    /// WinOpportunityRequest and WinOpportunity. {0} is the opportunity id and {1} is the status.
    /// </summary>
    private static readonly string CloseOpportunityTemplate =
"              <c:OrganizationRequest i:type=\"d:{2}OpportunityRequest\" xmlns:d=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n                <a:Parameters>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>OpportunityClose</b:key>\n                    <b:value i:type=\"a:Entity\">\n                      <a:Attributes>\n                        <a:KeyValuePairOfstringanyType>\n                          <b:key>opportunityid</b:key>\n                          <b:value i:type=\"a:EntityReference\">\n                            <a:Id>{0}</a:Id>\n                            <a:LogicalName>opportunity</a:LogicalName>\n                            <a:Name i:nil=\"true\" />\n                          </b:value>\n                        </a:KeyValuePairOfstringanyType>\n                      </a:Attributes>\n                      <a:EntityState i:nil=\"true\" />\n                      <a:FormattedValues />\n                      <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n                      <a:LogicalName>opportunityclose</a:LogicalName>\n                      <a:RelatedEntities />\n                    </b:value>\n                  </a:KeyValuePairOfstringanyType>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>Status</b:key>\n                    <b:value i:type=\"a:OptionSetValue\">\n                      <a:Value>{1}</a:Value>\n                    </b:value>\n                  </a:KeyValuePairOfstringanyType>\n                </a:Parameters>\n                <a:RequestId i:nil=\"true\" />\n                <a:RequestName>{2}Opportunity</a:RequestName>\n              </c:OrganizationRequest>";

    /// <summary>
    /// Only names listed in keyNames are emitted, and only if columns holds the lower-cased name
    /// and table.y accepts the name. The joined attributes go into KeyAttributesTemplate, so the
    /// result is a complete KeyAttributes element even when no key qualified.
    /// </summary>
    public static string E(CIx row, Ix table, CDR columns, string[] keyNames, bool resolvePicklists) {
      CDB result = new CDB();
      for (int index = 0; index < keyNames.Length; index++) {
        string keyName = keyNames[index];
        if (columns.ContainsKey(keyName.ToLower()) && table.y(keyName)) {
          EvdeFen.Sql.ColumnInfo info = table.w(keyName);
          EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)columns.A(keyName.ToLower());
          string sourceName = info.GetExtraInfo("SourceColumnName");
          string dataType = info.GetExtraInfo("DataSourceDataType");
          // A column with no source column name or no source data type in its ColumnInfo is
          // skipped, because ResolveType needs both.
          if (RO.wX(sourceName) || RO.wX(dataType)) continue;
          string value = "";
          // With no row, only a literal SqlValueExpression supplies a value. Any other expression,
          // or a SQL NULL, leaves value at "".
          if (row == null) {
            EvdeFen.Sql.SqlExpression expression = column.GetValueExpr();
            if (expression != null && expression is EvdeFen.Sql.SqlValueExpression) {
              EvdeFen.Sql.SqlValue sqlValue = expression.Evaluate();
              if (sqlValue.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
                value = sqlValue.GetValueAsString("");
              }
            }
          } else {
            value = row.Cn(column.GetColumnName());
            if (value == null) {
              // A missing value together with a "null:"-prefixed entry in the row marks an
              // explicit null, turned into "". Without that marker, value stays null and the
              // attribute is left out below.
              string nullMarker = row.Cn("null:" + column.GetColumnName());
              if (nullMarker != null) {
                value = "";
              }
            }
          }
          string attributeValue = value;
          // For picklist, status and state types, HOU.Y receives the ColumnInfo "Values" entry
          // along with the raw value. Its result replaces the value passed to BuildAttribute.
          if (resolvePicklists && (RO.sQ("picklist", dataType) || RO.sQ("status", dataType) || RO.sQ("state", dataType))) {
            attributeValue = HOU.Y(sourceName, dataType, value, info.GetExtraInfo("Values"), null);
          }
          string independentTime = info.GetExtraInfo("useIndependentTime");
          // Columns with useIndependentTime are always emitted, even with a null value, and their
          // dates skip the "Z" suffix. All other columns are emitted only when attributeValue is
          // not null, with toUtc set.
          if (!RO.wX(independentTime) && RO.K(independentTime, false)) {
            result.mI(BuildAttribute(sourceName, dataType, attributeValue, null, false));
          } else {
            if (attributeValue != null) {
              result.mI(BuildAttribute(sourceName, dataType, attributeValue, null, true));
            }
          }
        }
      }
      return RO.so(KeyAttributesTemplate, new string[] { result.ToString() });
    }

    /// <summary>
    /// Builds the attribute list for every column in columns, with lookup, customer, owner and
    /// party-list columns resolved after the plain ones. The result is the bare concatenation of
    /// KeyValuePair elements, with no enclosing element.
    /// </summary>
    public static string w(CIx row, Ix table, CDR columns, bool resolvePicklists) {
      CDB result = new CDB();
      CDR references = new CDR();
      CDR partyLists = new CDR();
      CDC enumerator = columns.h();
      while (enumerator.mD()) {
        EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)enumerator.mU();
        EvdeFen.Sql.ColumnInfo info = table.w(column.GetColumnName());
        string sourceName = info.GetExtraInfo("SourceColumnName");
        string dataType = info.GetExtraInfo("DataSourceDataType");
        string mappingAttribute = info.GetExtraInfo("MappingAttribute");
        // Unlike E, this method also skips any column that has a MappingAttribute.
        if (RO.wX(sourceName) || RO.wX(dataType) || !RO.wX(mappingAttribute)) continue;
        string value = "";
        if (row == null) {
          EvdeFen.Sql.SqlExpression expression = column.GetValueExpr();
          if (expression != null && expression is EvdeFen.Sql.SqlValueExpression) {
            EvdeFen.Sql.SqlValue sqlValue = expression.Evaluate();
            if (sqlValue.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
              value = sqlValue.GetValueAsString("");
            }
          }
        } else {
          value = row.Cn(column.GetColumnName());
          if (value == null) {
            string nullMarker = row.Cn("null:" + column.GetColumnName());
            if (nullMarker != null) {
              value = "";
            }
          }
        }
        // Reference-type columns are only recorded by source name here. Their id and logical name
        // come from companion columns that BuildReference reads after the main loop.
        if (RO.sQ(dataType, "lookup") || RO.sQ(dataType, "customer") || RO.sQ(dataType, "owner")) {
          references.h(sourceName, "");
        } else {
          if (RO.sQ(dataType, "partylist")) {
            partyLists.h(sourceName, "");
          } else {
            string attributeValue = value;
            // Only this method blanks date values starting with "0001-01-01"; E passes them
            // through unchanged. The blank value then reaches BuildAttribute, which is where the
            // nil element comes from.
            if (dataType.ToLower().StartsWith("date") && attributeValue != null && attributeValue.StartsWith("0001-01-01")) {
              attributeValue = "";
            }
            if (resolvePicklists && (RO.sQ("picklist", dataType) || RO.sQ("status", dataType) || RO.sQ("state", dataType))) {
              attributeValue = HOU.Y(sourceName, dataType, value, info.GetExtraInfo("Values"), null);
            }
            string independentTime = info.GetExtraInfo("useIndependentTime");
            if (!RO.wX(independentTime) && RO.K(independentTime, false)) {
              result.mI(BuildAttribute(sourceName, dataType, attributeValue, null, false));
            } else {
              if (attributeValue != null) {
                result.mI(BuildAttribute(sourceName, dataType, attributeValue, null, true));
              }
            }
          }
        }
      }
      // The second pass comes after the first because BuildReference looks up the companion "_id"
      // and "_logicalname" columns itself. A result for which RO.wX holds is not added.
      enumerator = references.r();
      while (enumerator.mD()) {
        string referenceName = (string)enumerator.mU();
        string reference = BuildReference(row, table, columns, referenceName, "reference");
        if (!RO.wX(reference)) {
          result.mI(reference);
        }
      }
      enumerator = partyLists.r();
      while (enumerator.mD()) {
        string partyListName = (string)enumerator.mU();
        string partyList = BuildReference(row, table, columns, partyListName, "partylist");
        if (!RO.wX(partyList)) {
          result.mI(partyList);
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// Reads parameter i from the i-th entries of the paramname, paramtype, paramvalue and
    /// paramlogicalname fields. The count is taken from paramname alone, so the other fields need
    /// at least as many entries.
    /// </summary>
    public static string O(CIx row) {
      CDB result = new CDB();
      int paramCount = row.CB("paramname");
      for (int paramIndex = 0; paramIndex < paramCount; paramIndex++) {
        string paramName = row.WG("paramname", paramIndex);
        string paramType = row.WG("paramtype", paramIndex);
        string paramValue = row.WG("paramvalue", paramIndex);
        string paramLogicalName = row.WG("paramlogicalname", paramIndex);
        // A parameter named RelatedEntities ignores its own value. It is built from every
        // relatedid/relatedname/relatedLogicalname entry in the row, each becoming one
        // EntityReference element.
        if (RO.sQ(paramName, "RelatedEntities")) {
          CDB related = new CDB();
          int relatedCount = row.CB("relatedid");
          for (int relatedIndex = 0; relatedIndex < relatedCount; relatedIndex++) {
            string relatedId = row.WG("relatedid", relatedIndex);
            string relatedName = row.WG("relatedname", relatedIndex);
            string relatedLogicalName = row.WG("relatedLogicalname", relatedIndex);
            string nameXml;
            if (RO.wX(relatedName)) {
              nameXml = NilName;
            } else {
              nameXml = RO.so(NameTemplate, new string[] { EscapeXml(relatedName) });
            }
            string reference = RO.so(EntityReferenceTemplate, new string[] { EscapeXml(relatedLogicalName), EscapeXml(relatedId), nameXml });
            related.mI(reference);
          }
          result.mI(RO.so(TypedKeyValuePairTemplate, new string[] { EscapeXml(paramName), EscapeXml(paramType), related.ToString() }));
        } else {
          // Name, value and logical name are handed to ResolveType already passed through
          // EscapeXml, while paramType goes in as given. Unlike BuildAttribute, this path always
          // builds a typed value element, even for an empty value.
          string[] resolved = ResolveType(EscapeXml(paramName), paramType, EscapeXml(paramValue), EscapeXml(paramLogicalName), true);
          string valueXml = RO.so(TypedValueTemplate, new string[] { resolved[1], resolved[2], resolved[3] });
          result.mI(RO.so(KeyValuePairTemplate, new string[] { resolved[0], valueXml }));
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// Picks a dedicated close request for some entity and state pairs. For opportunity, state "1"
    /// gives Win and "2" gives Lose. Incident with state "1" gives CloseIncident, and quote with
    /// state "2" or "3" gives CloseQuote. Every other combination falls through to
    /// SetStateTemplate.
    /// </summary>
    public static string M(string entityName, string id, string state, string status, string subject) {
      string request = null;
      string idXml = EscapeXml(id);
      string statusXml = EscapeXml(status);
      string subjectXml = EscapeXml(subject);
      if (RO.sQ(entityName, "opportunity")) {
        if (RO.sQ("1", state)) {
          request = RO.so(CloseOpportunityTemplate, new string[] { idXml, statusXml, "Win" });
        } else if (RO.sQ("2", state)) {
          request = RO.so(CloseOpportunityTemplate, new string[] { idXml, statusXml, "Lose" });
        }
      } else if (RO.sQ(entityName, "incident")) {
        if (RO.sQ(state, "1")) {
          // Slots: {0} is the incident id, {1} the status and {2} the subject, which becomes the
          // subject attribute of the resolution entity.
          string closeIncident =
            "<c:OrganizationRequest i:type=\"d:CloseIncidentRequest\" xmlns:d=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n" +
            "                <a:Parameters>\n" +
            "                  <a:KeyValuePairOfstringanyType>\n" +
            "                    <b:key>IncidentResolution</b:key>\n" +
            "                    <b:value i:type=\"a:Entity\">\n" +
            "                      <a:Attributes>\n" +
            "                        <a:KeyValuePairOfstringanyType>\n" +
            "                          <b:key>subject</b:key>\n" +
            "                          <b:value i:type=\"e:string\" xmlns:e=\"http://www.w3.org/2001/XMLSchema\">{2}</b:value>\n" +
            "                        </a:KeyValuePairOfstringanyType>\n" +
            "                        <a:KeyValuePairOfstringanyType>\n" +
            "                          <b:key>incidentid</b:key>\n" +
            "                          <b:value i:type=\"a:EntityReference\">\n" +
            "                            <a:Id>{0}</a:Id>\n" +
            "                            <a:LogicalName>incident</a:LogicalName>\n" +
            "                            <a:Name i:nil=\"true\" />\n" +
            "                          </b:value>\n" +
            "                        </a:KeyValuePairOfstringanyType>\n" +
            "                      </a:Attributes>\n" +
            "                      <a:EntityState i:nil=\"true\" />\n" +
            "                      <a:FormattedValues />\n" +
            "                      <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n" +
            "                      <a:LogicalName>incidentresolution</a:LogicalName>\n" +
            "                      <a:RelatedEntities />\n" +
            "                    </b:value>\n" +
            "                  </a:KeyValuePairOfstringanyType>\n" +
            "                  <a:KeyValuePairOfstringanyType>\n" +
            "                    <b:key>Status</b:key>\n" +
            "                    <b:value i:type=\"a:OptionSetValue\">\n" +
            "                      <a:Value>{1}</a:Value>\n" +
            "                    </b:value>\n" +
            "                  </a:KeyValuePairOfstringanyType>\n" +
            "                </a:Parameters>\n" +
            "                <a:RequestId i:nil=\"true\" />\n" +
            "                <a:RequestName>CloseIncident</a:RequestName>\n" +
            "              </c:OrganizationRequest>\n";
          // The argument order is id, status, subject, which matches {0}, {1}, {2} in
          // closeIncident.
          request = RO.so(closeIncident, new string[] { idXml, statusXml, subjectXml });
        }
      } else if (RO.sQ(entityName, "quote")) {
        if (RO.sQ(state, "3") || RO.sQ(state, "2")) {
          // This template uses the same slot meanings as the incident one: {0} is the quote id,
          // {1} the status and {2} the subject.
          string closeQuote =
            "              <c:OrganizationRequest i:type=\"d:CloseQuoteRequest\" xmlns:d=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n" +
            "                <a:Parameters>\n" +
            "                  <a:KeyValuePairOfstringanyType>\n" +
            "                    <b:key>QuoteClose</b:key>\n" +
            "                    <b:value i:type=\"a:Entity\">\n" +
            "                      <a:Attributes>\n" +
            "                        <a:KeyValuePairOfstringanyType>\n" +
            "                          <b:key>quoteid</b:key>\n" +
            "                          <b:value i:type=\"a:EntityReference\">\n" +
            "                            <a:Id>{0}</a:Id>\n" +
            "                            <a:LogicalName>quote</a:LogicalName>\n" +
            "                            <a:Name i:nil=\"true\" />\n" +
            "                          </b:value>\n" +
            "                        </a:KeyValuePairOfstringanyType>\n" +
            "                        <a:KeyValuePairOfstringanyType>\n" +
            "                          <b:key>subject</b:key>\n" +
            "                          <b:value i:type=\"e:string\" xmlns:e=\"http://www.w3.org/2001/XMLSchema\">{2}</b:value>\n" +
            "                        </a:KeyValuePairOfstringanyType>\n" +
            "                      </a:Attributes>\n" +
            "                      <a:EntityState i:nil=\"true\" />\n" +
            "                      <a:FormattedValues />\n" +
            "                      <a:Id>00000000-0000-0000-0000-000000000000</a:Id>\n" +
            "                      <a:LogicalName>quoteclose</a:LogicalName>\n" +
            "                      <a:RelatedEntities />\n" +
            "                    </b:value>\n" +
            "                  </a:KeyValuePairOfstringanyType>\n" +
            "                  <a:KeyValuePairOfstringanyType>\n" +
            "                    <b:key>Status</b:key>\n" +
            "                    <b:value i:type=\"a:OptionSetValue\">\n" +
            "                      <a:Value>{1}</a:Value>\n" +
            "                    </b:value>\n" +
            "                  </a:KeyValuePairOfstringanyType>\n" +
            "                </a:Parameters>\n" +
            "                <a:RequestId i:nil=\"true\" />\n" +
            "                <a:RequestName>CloseQuote</a:RequestName>\n" +
            "              </c:OrganizationRequest>";
          request = RO.so(closeQuote, new string[] { idXml, statusXml, subjectXml });
        }
      }
      // request is still null here for every entity and state pair not matched above, including an
      // opportunity whose state is neither "1" nor "2".
      if (request == null) {
        request = RO.so(SetStateTemplate, new string[] { EscapeXml(entityName), idXml, EscapeXml(state), statusXml });
      }
      return request;
    }

    private static string EscapeXml(string value) {
      // A value for which RO.wX holds is returned unchanged, so a null input stays null and is
      // never handed to RO.wg.
      return RO.wX(value) ? value : RO.wg(value);
    }

    /// <summary>
    /// Derives companion column names from columnName. Party lists use "_ids"/"_logicalnames" and
    /// other kinds use "_id"/"_logicalname", so "ownerid" reads "ownerid_id" and
    /// "ownerid_logicalname". The id column is required. The logical name column may be replaced by
    /// a single default from the table.
    /// </summary>
    private static string BuildReference(CIx row, Ix table, CDR columns, string columnName, string kind) {
      string id = "";
      string logicalName = "";
      string idColumn;
      string logicalNameColumn;
      if (RO.sQ("partylist", kind)) {
        idColumn = RO.so("{0}_ids", new string[] { columnName });
        logicalNameColumn = RO.so("{0}_logicalnames", new string[] { columnName });
      } else {
        idColumn = RO.so("{0}_id", new string[] { columnName });
        logicalNameColumn = RO.so("{0}_logicalname", new string[] { columnName });
      }
      if (!columns.ContainsKey(idColumn)) {
        throw HRQ.A("CoreException", "The EntityReference column '{0}' must specified as '{0}_id' column. ", new object[] { columnName });
      }
      if (!columns.ContainsKey(logicalNameColumn)) {
        // When no logical name column is given, table.Uq supplies the default. Split on ",", more
        // than one entry leaves the target ambiguous and raises an error. One entry becomes
        // logicalName, and the column read below is then skipped.
        string defaultLogicalName = table.Uq(logicalNameColumn, HJO.Ok);
        if (RO.sN(defaultLogicalName, ",").Length > 1) {
          if (RO.sQ("partylist", kind)) {
            throw HRQ.A("CoreException", "The EntityReference column '{0}' must specified as '{0}_ids' and '{0}_logicalnames' columns. ", new object[] { columnName });
          }
          throw HRQ.A("CoreException", "The EntityReference column '{0}' must specified as '{0}_id' and '{0}_logicalname' columns. ", new object[] { columnName });
        }
        logicalName = defaultLogicalName;
      }
      EvdeFen.Sql.SqlColumn idSqlColumn = (EvdeFen.Sql.SqlColumn)columns.A(idColumn);
      if (row == null) {
        // Without a row, the id column's value expression is evaluated directly and
        // GetOriginalValue is used instead of a string conversion.
        EvdeFen.Sql.SqlValue idValue = idSqlColumn.GetValueExpr().Evaluate();
        if (idValue != null && idValue.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
          id = idValue.GetOriginalValue().ToString();
        }
      } else {
        id = row.Cn(idColumn);
      }
      if (RO.wX(logicalName)) {
        EvdeFen.Sql.SqlColumn logicalNameSqlColumn = (EvdeFen.Sql.SqlColumn)columns.A(logicalNameColumn);
        if (row == null) {
          if (logicalNameSqlColumn != null) {
            EvdeFen.Sql.SqlValue logicalNameValue = logicalNameSqlColumn.GetValueExpr().Evaluate();
            if (logicalNameValue.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
              logicalName = logicalNameValue.GetOriginalValue().ToString();
            }
          }
        } else {
          logicalName = row.Cn(logicalNameColumn);
        }
      }
      EvdeFen.Sql.ColumnInfo idInfo = table.w(idColumn);
      // The data type comes from the id column's ColumnInfo, so that column decides whether
      // ResolveType builds an EntityReference or an activity party list.
      string dataType = idInfo.GetExtraInfo("DataSourceDataType");
      // The logical name is lower-cased before escaping. A null stays null, which ResolveType
      // treats as missing for owner, customer and partylist.
      string attribute = BuildAttribute(columnName, dataType, id, logicalName == null ? null : logicalName.ToLower(), true);
      return attribute;
    }

    /// <summary>
    /// Value and logical name are passed through RO.wg before ResolveType, so the markup
    /// ResolveType wraps around them is not passed through RO.wg itself. When RO.wX holds for the
    /// value, NilValue is used and ResolveType's value markup is discarded.
    /// </summary>
    private static string BuildAttribute(string name, string dataType, string value, string logicalName, bool toUtc) {
      string escapedValue = value;
      string escapedLogicalName = logicalName;
      if (!RO.wX(value)) {
        escapedValue = RO.wg(value);
      }
      if (!RO.wX(logicalName)) {
        escapedLogicalName = RO.wg(logicalName);
      }
      string[] resolved = ResolveType(name, dataType, escapedValue, escapedLogicalName, toUtc);
      string attribute;
      if (RO.wX(escapedValue)) {
        attribute = RO.so(KeyValuePairTemplate, new string[] { resolved[0], NilValue });
      } else {
        string valueXml = RO.so(TypedValueTemplate, new string[] { resolved[1], resolved[2], resolved[3] });
        attribute = RO.so(KeyValuePairTemplate, new string[] { resolved[0], valueXml });
      }
      return attribute;
    }

    /// <summary>
    /// Returns four strings: the key name, the schema type name, its namespace and the value
    /// markup. BuildAttribute and O put the last three into the TypedValueTemplate slots. The type
    /// is matched on dataType lower-cased, while the error message repeats the original dataType.
    /// </summary>
    private static string[] ResolveType(string name, string dataType, string value, string logicalName, bool toUtc) {
      string typeName = dataType.ToLower();
      string typeNamespace = "";
      string valueXml = value;
      if (typeName.Equals("bigint")) {
        typeName = "long";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("boolean")) {
        if (valueXml != null) {
          valueXml = valueXml.ToLower();
        }
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("calendarrules")) {
        typeNamespace = "";
      } else if (typeName.Equals("datetime")) {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
        typeName = "dateTime";
        if (!RO.wX(valueXml)) {
          try {
            // On a parse failure the original exception is dropped and a JI is thrown whose
            // message quotes the unparsed value.
            Js parsed = Js.R(valueXml, false, true);
            if (toUtc) {
              valueXml = parsed.h(DateTimeFormat, true) + "Z";
            } else {
              valueXml = parsed.h(DateTimeFormat, false);
            }
          } catch (Exception) {
            throw new JI("CoreException", RO.so("{0} could not be parsed to a datetime.", new string[] { valueXml }));
          }
        }
      } else if (typeName.Equals("decimal")) {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("double")) {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("entityname")) {
        typeName = "string";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("integer")) {
        typeName = "int";
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("lookup") || typeName.Equals("owner") || typeName.Equals("customer")) {
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
        // Owner and customer need both parts or neither: exactly one of id and logical name
        // present throws. A lookup accepts an id without a logical name.
        if ((typeName.Equals("owner") || typeName.Equals("customer")) && RO.wX(value) != RO.wX(logicalName)) {
          throw new JI("CoreException", RO.so("The {0}_LogicalName and {0}_Id are both required to set {0}.", new string[] { name }));
        }
        if (RO.wX(value)) {
          valueXml = "<b:Id nil=\"true\"/>";
        } else {
          valueXml = "<b:Id>" + value + "</b:Id>";
        }
        typeName = "EntityReference";
        if (RO.wX(logicalName)) {
          valueXml += "<b:LogicalName nil=\"true\"/>";
        } else {
          valueXml = valueXml + "<b:LogicalName>" + logicalName + "</b:LogicalName>";
        }
      } else if (typeName.Equals("managedproperty")) {
        typeNamespace = "";
      } else if (typeName.Equals("memo")) {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
        typeName = "string";
      } else if (typeName.Equals("money")) {
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
        typeName = "Money";
        valueXml = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + valueXml + "</d:Value>";
      } else if (typeName.Equals("partylist")) {
        typeNamespace = "";
        // Ids and logical names are paired by position. With ids "a;b" and names "contact;account"
        // there are two entries each, giving two activityparty entities. Unequal counts, or a
        // missing side, raise the length error.
        if (value == null || logicalName == null) {
          throw new JI("CoreException", RO.so("The array lengths of '{0}' and '{1}' are not equal.", new string[] { name + "_ids", name + "_logicalnames" }));
        }
        string[] ids = CDy.K(value, ";");
        string[] logicalNames = CDy.K(logicalName, ";");
        if (ids.Length != logicalNames.Length) {
          throw new JI("CoreException", RO.so("The array lengths of '{0}' and '{1}' are not equal.", new string[] { name + "_ids", name + "_logicalnames" }));
        }
        // When the id list yields zero entries, typeNamespace stays "" and the type name stays
        // "partylist" for the check at the end.
        if (ids.Length != 0) {
          typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
          typeName = "EntityCollection";
          valueXml = "<d:Entities>";
          for (int partyIndex = 0; partyIndex < ids.Length; partyIndex++) {
            valueXml += "<d:Entity><d:Attributes><b:KeyValuePairOfstringanyType><c:key>partyid</c:key><c:value i:type=\"d:EntityReference\">";
            valueXml = valueXml + "<b:Id>" + ids[partyIndex] + "</b:Id>";
            if (!RO.wX(logicalNames[partyIndex])) {
              valueXml = valueXml + "<b:LogicalName>" + logicalNames[partyIndex] + "</b:LogicalName>";
            } else {
              throw new JI("CoreException", RO.so("The {0}_LogicalName and {0}_Id are both required to set {0}.", new string[] { name }));
            }
            valueXml += "</c:value></b:KeyValuePairOfstringanyType></d:Attributes><d:LogicalName>activityparty</d:LogicalName></d:Entity>";
          }
          valueXml += "</d:Entities>";
        }
      } else if (typeName.Equals("picklist")) {
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
        typeName = "OptionSetValue";
        valueXml = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + valueXml + "</d:Value>";
      } else if (typeName.Equals("relationship")) {
        typeName = "Relationship";
        // PrimaryEntityRole is always sent as nil, and the value becomes the relationship schema
        // name.
        valueXml = "<b:PrimaryEntityRole i:nil=\"true\" /><b:SchemaName>" + valueXml + "</b:SchemaName>";
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
      } else if (typeName.Equals("state")) {
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
        typeName = "OptionSetValue";
        valueXml = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + valueXml + "</d:Value>";
      } else if (typeName.Equals("status")) {
        typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
        typeName = "OptionSetValue";
        valueXml = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + valueXml + "</d:Value>";
      } else if (typeName.Equals("string")) {
        typeNamespace = "http://www.w3.org/2001/XMLSchema";
      } else if (typeName.Equals("guid") || typeName.Equals("uniqueidentifier")) {
        typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
        typeName = "guid";
      } else if (typeName.Equals("virtual")) {
        typeNamespace = "";
      }
      // typeNamespace is still "" for calendarrules, managedproperty, virtual, an empty party list
      // and any type not listed above.
      if (RO.wX(typeNamespace)) {
        throw new JI("CoreException", RO.so("The type {0} could not be resolved.", new string[] { dataType }));
      }
      string[] resolved = new string[] { name, typeName, typeNamespace, valueXml };
      return resolved;
    }
  }
}
