/*
 * Turns a parsed SQL SELECT into the pieces of an XML query request. HCH overrides Pe's join and
 * expression checks: it returns false for the joins and expressions it rules out and otherwise
 * returns true or defers to the base class. HCJ writes the selected source columns, the ORDER BY
 * list and the WHERE criteria as text. Each HCJ method looks up per-column entries such as
 * SourceColumnName and datasourcedatatype in a metadata map keyed by the lowercased main table
 * name. AppendCriteria walks the condition tree recursively, AppendConditionGroup wraps each
 * AND/OR node, and AppendCondition writes each leaf with its value type resolved by
 * ResolveValueType.
 */
using System;
using brabetix;


namespace brabetix {
  /// <summary>
  /// Holds state across calls: jl records the statement being evaluated, and WT later uses it to
  /// fetch table metadata. So jl must run before WT for that fetch to see the current statement.
  /// </summary>
  class HCH : Pe {
    public HCH() {
    }

    /// <summary>
    /// Set by jl before the base evaluation runs, and read by WT when it fetches metadata. It stays
    /// null until jl has been called once.
    /// </summary>
    private EvdeFen.Sql.SqlQueryStatement currentStatement = null;
    
    /// <summary>
    /// Maps a lowercased table name to that table's column metadata. It persists between WT calls:
    /// WT refreshes it for underscore column names when the fetch runs, and clears it for other
    /// names.
    /// </summary>
    private CCa<string, Ix> tableMetadata = null;
    
    /// <summary>
    /// The statement is stored before calling base.jl, so that any WT calls made during the base
    /// evaluation already see it.
    /// </summary>
    protected internal override EvdeFen.Sql.IQueryEvaluationResult jl(EvdeFen.Sql.SqlQueryStatement statement) {
      currentStatement = statement;
      EvdeFen.Sql.IQueryEvaluationResult result = base.jl(statement);
      return result;
    }

    /// <summary>
    /// Returns true only for a NATURAL, INNER or LEFT join whose condition is a single SqlCriteria
    /// with EQUAL, on a table that is not a nested query, and only when the QueryMethod property
    /// check does not match. Every rejected case calls f(join) first and then returns false.
    /// </summary>
    protected internal override bool jz(EvdeFen.Sql.SqlJoin join) {
      // This check on the QueryMethod connection property comes first, so when it matches, every
      // join is rejected regardless of its shape.
      if (RO.sQ(RO.ss(
        R.GetConnectionProperty("QueryMethod"), "FetchXML"
      ), "QueryExpression"))
      {
        f(join);
        return false;
      }
      if (join.GetTable().IsNestedQueryTable()){
        f(join);
        return false;
      }
      else if (!(join.GetCondition() is EvdeFen.Sql.SqlCriteria)){
        f(join);
        return false;
      }
      EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)join.GetCondition();
      if (criteria.GetOperator() != EvdeFen.Sql.ComparisonType.EQUAL){
        f(join);
        return false;
      }
      // The other join types, such as RIGHT, fall through to the rejection at the end.
      EvdeFen.Sql.JoinType type = join.GetJoinType();
      if (type == EvdeFen.Sql.JoinType.NATURAL 
      || type == EvdeFen.Sql.JoinType.INNER 
      || type == EvdeFen.Sql.JoinType.LEFT)
      {
        return true;
      }
      f(join);
      return false;
    }

    /// <summary>
    /// Only a criteria whose left side is a column gets the special handling here. A column found
    /// in the table metadata with a ReferenceName result that fails the RO.wX check yields false.
    /// An exception while reading that entry yields true without asking the base class. Every other
    /// case defers to base.WT.
    /// </summary>
    protected internal override bool WT(EvdeFen.Sql.SqlExpression expression) {
      if (expression is EvdeFen.Sql.SqlCriteria)
      {
        if (((EvdeFen.Sql.SqlCriteria)expression).GetLeft()
        is EvdeFen.Sql.SqlGeneralColumn)
        {
          EvdeFen.Sql.SqlGeneralColumn sqlGeneralColumn 
          = (EvdeFen.Sql.SqlGeneralColumn)((EvdeFen.Sql.SqlCriteria)expression).GetLeft();
          // A column name containing an underscore, such as owner_id, triggers a metadata fetch.
          // Any other name clears tableMetadata, which skips the ReferenceName lookup below.
          Boolean isLookUp = sqlGeneralColumn.GetColumnName().IndexOf("_") > -1;
          if (isLookUp) {
            if (R is vR) {
              try {
                vR conn = (vR)R;
                // Metadata is fetched only when R is a vR and the supportenhancedsql property
                // check passes. Otherwise, or if the fetch throws, tableMetadata keeps whatever an
                // earlier call left in it.
                if (RO.K(R.GetConnectionProperty("supportenhancedsql"), false)) {
                  tableMetadata = conn.w((EvdeFen.Sql.SqlStatement)currentStatement);
                }
              }
              catch (Exception) {
              }
            }
          } else {
            tableMetadata = null;
          }
          EvdeFen.Sql.SqlTable mainTable = sqlGeneralColumn.GetTable();
          // An unqualified column has no table of its own, so the statement's main table stands in
          // as the table whose metadata is searched.
          if (mainTable == null) {
            mainTable = aou.GetQuery().GetStatement().GetTable();
          }
          // Metadata keys are lowercased table names, so the name is lowercased here to match
          // them.
          if (tableMetadata != null && mainTable != null && tableMetadata.ContainsKey(mainTable.GetName().ToLower())) 
          {
            Ix metadata = tableMetadata.J(mainTable.GetName().ToLower());
            try {
              string lookupname = metadata.Uq(sqlGeneralColumn.GetColumnName(), "ReferenceName")
              ;
              if (!RO.wX(lookupname)) {
                // it's a lookup
                return false;
              }
            } catch (Exception) {
              return true;
            }
          }
        }
      }
      return base.WT(expression);
    }

    /// <summary>
    /// Formula columns always get false. Every other expression gets the base class's answer.
    /// </summary>
    protected internal override bool WU(EvdeFen.Sql.SqlExpression expression) {
      if (expression is EvdeFen.Sql.SqlFormulaColumn) {
        return false;
      } else {
        return base.WU(expression);
      }
    }
  }
  
  /// <summary>
  /// Static writers for the column list, the criteria XML and the ORDER BY text. Each of them
  /// resolves names through the same metadata map.
  /// </summary>
  class HCJ {
    /// <summary>
    /// Builds a comma-separated list of source column names for the statement's main table. For
    /// example, SELECT a, b FROM t, where a and b map to x and y, gives "x,y". A null statement
    /// gives "".
    /// </summary>
    public static string J(EvdeFen.Sql.SqlQueryStatement statement, CCa<string, Ix> 
    metadata) {
      if (statement == null) {
        return "";
      }
      EvdeFen.Sql.SqlTable table = statement.GetTable();
	    
      // Get individual columns for the entity
      CPx columnNames = new CPx();
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
		  for (int i = 0; i < columns.Size(); i ++) {
        EvdeFen.Sql.SqlColumn column = columns.Get(i);
        EvdeFen.Sql.SqlTable tableName = column.GetTable();
        // A wildcard adds "*" when it is unqualified or qualified with the main table. A wildcard
        // for any other table, as in SELECT o.* from a join, adds nothing.
        if (column is EvdeFen.Sql.SqlWildcardColumn) {
          if (tableName == null) {
            columnNames.Add("*");
          } else {
            if (RO.sQ(tableName.GetValidName(), table.GetValidName())) {
              columnNames.Add("*");
            }
          }
        } else {
          // An unqualified column is assumed to belong to the main table. Its SourceColumnName is
          // read from that table's metadata.
          if (tableName == null) {
            string sourceName = metadata.J(
                table.GetValidName().ToLower()).Uq(
                column.GetColumnName(), "SourceColumnName");
                columnNames.Add(sourceName);
          } else {
            // Qualified columns from other tables are skipped, so joined columns never reach this
            // list.
            if (RO.sQ(tableName.GetValidName(), table.GetValidName())) {
              string sourceName = metadata.J(
                  table.GetValidName().ToLower()).Uq(
                  column.GetColumnName(), "SourceColumnName");
                  columnNames.Add(sourceName);
            }
          }
        }
      }
      
      CDB builder = new CDB();
      // Names are passed to builder in order. Once builder.Q() is nonzero, a "," is written before
      // each one.
      for (CDC iterator = columnNames.x(); iterator.mD();) {
          string name = (String) iterator.mU();
          if (builder.Q() == 0) {
              builder.mI(name);
          } else {
              builder.mI(",").mI(name);
          }
      }
      return builder.ToString();
    }
    
	  /// <summary>
	  /// Writes the WHERE clause as a Criteria element in the contracts namespace. Values are
	  /// converted, and the top level is not nested, so a lone criterion uses the plain Conditions
	  /// template while AND/OR groups nest their operands.
	  /// </summary>
	  public static string d(EvdeFen.Sql.SqlQueryStatement statement, CCa<string, Ix> 
    metadata) {
      CDB builder = new CDB();
      AppendCriteria(builder, statement.GetCriteria(), metadata, statement.GetTable(), true, false);
      // The template has one {0} slot, meant for the conditions text built above.
      string
      template="        <a:Criteria xmlns:a=\"http://schemas.microsoft.com/xrm/" +
        "2011/Contracts\" >\n{0}        </a:Criteria>\n";
      string result = RO.so(
        template, 
        builder.ToString());
      return result;
	  }
    
    /// <summary>
    /// Builds the ORDER BY text from source column names, for example "name asc,createdon desc".
    /// Columns missing from the main table's metadata are skipped without error.
    /// </summary>
    public static string t(EvdeFen.Sql.SqlQueryStatement statement, CCa<string, Ix> metadata) {
      EvdeFen.Sql.SqlTable table = statement.GetTable();
      CDB builder = new CDB();
      Ix tableInfo = metadata.J(
        table.GetValidName().ToLower());
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = statement.GetOrderBy();
      for (int i = 0; i < orderBy.Size(); i ++) {
        EvdeFen.Sql.SqlOrderSpec orderSpec = orderBy.Get(i);
        string columnName = orderSpec.GetResolvedColumnName();
        // A sort on a column that the metadata does not know, such as an alias, is dropped here
        // instead of failing.
        if (!tableInfo.y(columnName)) {
            continue;
        }
        string sourceName = tableInfo.Uq(columnName, "SourceColumnName");
        // Both branches write the same "source asc|desc" text. The only difference is the ","
        // before every entry after the first. Any order other than Asc is written as desc.
        if (builder.Q() > 0) {
          builder.mI(",").mI(sourceName).mI(
            orderSpec.GetOrder().Equals(
              EvdeFen.Sql.SortOrder.Asc
            ) ? " asc": " desc"
          );
        } else {
          builder.mI(sourceName).mI(
            orderSpec.GetOrder().Equals(
              EvdeFen.Sql.SortOrder.Asc
            ) ? " asc": " desc"
          );
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Appends the XML for one expression to builder and returns the builder's full text. Group
    /// nodes recurse through AppendConditionGroup. NOT nodes are rewritten or inverted. Single
    /// criteria become one or two AppendCondition calls. The nested flag is passed on so that
    /// leaves inside groups are wrapped as FilterExpression.
    /// </summary>
    private static string AppendCriteria(CDB builder, EvdeFen.Sql.SqlExpression expression, CCa<string, Ix> metadataMap, 
    EvdeFen.Sql.SqlTable table, bool convertValues, bool nested) {
      if (expression is EvdeFen.Sql.SqlCondition) {
        EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
        AppendConditionGroup(builder, condition, table, metadataMap, convertValues);
      } else if (expression is EvdeFen.Sql.SqlConditionNot
          && ((EvdeFen.Sql.SqlConditionNot)expression).GetCondition() is EvdeFen.Sql.SqlCondition) {
        // NOT around a group is written as the other operator over the negated operands:
        // NOT (a AND b) as NOT a OR NOT b, and NOT (a OR b) as NOT a AND NOT b.
        EvdeFen.Sql.SqlCondition group = (EvdeFen.Sql.SqlCondition)((EvdeFen.Sql.SqlConditionNot)expression).GetCondition();
        AppendConditionGroup(builder, new EvdeFen.Sql.SqlCondition(new EvdeFen.Sql.SqlConditionNot(group.GetLeft()),
          group.GetLogicOp().Equals(EvdeFen.Sql.SqlLogicalOperator.And) ? EvdeFen.Sql.SqlLogicalOperator.Or : EvdeFen.Sql.SqlLogicalOperator.And,
          new EvdeFen.Sql.SqlConditionNot(group.GetRight())), table, metadataMap, convertValues);
      } else if (expression is EvdeFen.Sql.SqlConditionNot
          && ((EvdeFen.Sql.SqlConditionNot)expression).GetCondition() is EvdeFen.Sql.SqlConditionNot) {
        // NOT NOT a is a.
        AppendCriteria(builder, ((EvdeFen.Sql.SqlConditionNot)((EvdeFen.Sql.SqlConditionNot)expression).GetCondition()).GetCondition(),
          metadataMap, table, convertValues, nested);
      } else if (expression is EvdeFen.Sql.SqlConditionNot) {
        // A NOT over a single comparison is written as the opposite operator. For example, NOT
        // (age >= 18) becomes LessThan, and NOT (x IS NULL) becomes NotNull. Operators missing
        // from this list, such as CONTAINS, leave operatorperator as "".
        EvdeFen.Sql.SqlConditionNot notCondition = (EvdeFen.Sql.SqlConditionNot)expression;
        // The inner condition is expected to be a SqlCriteria here; the cast throws for any other
        // kind.
        EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) notCondition.GetCondition();
        string op = criteria.GetOperatorAsString().ToUpper();
        String operatorperator = "";
        if (op.Equals("=")) {
          operatorperator="NotEqual";
        }
        else if (op.Equals(">=")) {
          operatorperator="LessThan";
        }
        else if (op.Equals("<>") || op.Equals("!=")) {
          operatorperator="Equal";
        }
        else if (op.Equals("<=")) {
          operatorperator="GreaterThan";
        }
        else if (op.Equals("<")) {
          operatorperator="GreaterEqual";
        }
        else if (op.Equals(">")) {
          operatorperator="LessEqual";
        }
        else if (op.Equals("LIKE")) {
          operatorperator="NotLike";
        }
        else if (op.Equals("NOT LIKE")) {
          operatorperator="Like";
        }
        else if (op.Equals("IS")) {
          operatorperator="NotNull";
        }
        else if(op.Equals("IS NOT")) {
          operatorperator="Null";
        }
        string left = "";
        if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
          left = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
        }
        if (RO.wX(left) 
            && criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
          left = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
        }
        // If the column is unknown to the main table's metadata, this returns before anything is
        // appended. The enclosing group then gets nothing from this operand.
        Ix metadata = metadataMap.J(table.GetValidName().ToLower());
        if (!metadata.y(left)) {
          return "";
        }
        string str3 = "";
        // Only a literal on the right supplies a value. Column-to-column comparisons keep str3 as
        // "".
        if (criteria.GetRight() is  EvdeFen.Sql.SqlValueExpression){
          EvdeFen.Sql.SqlValueExpression valueExpression 
          = (EvdeFen.Sql.SqlValueExpression)criteria.GetRight();
          str3=valueExpression.Evaluate().GetValueAsString(null);
        }
        string joinOperatorOptions = metadata.Uq(left, "Values");
        string extraCombineKey = metadata.Uq(left, "ExtraCombineKey");
        string sourceColumnName = metadata.Uq(left, "sourcecolumnname");
        string dataSourceDataType = metadata.Uq(left, "datasourcedatatype");
        // A column with an ExtraCombineKey carries two values in one string. The string is split
        // with HOU.C, and exactly two parts produce two conditions with the same operator: the
        // first part on the source column, the second on the extra key column with its own type.
        // Any other part count appends nothing.
        if (!RO.wX(extraCombineKey)) {
          string[] strArray = RO.sN(str3, HOU.C);
          if (strArray.Length == 2) {
            string strValue = strArray[0];
            string dataType = metadata.Uq(left, "datasourcedatatype");
            AppendCondition(builder, sourceColumnName,
            operatorperator, strValue, dataType, joinOperatorOptions,convertValues,nested);
            string strValue2 = strArray[1];
            string extraCombineKeyName = metadata.Uq(
              left, "extraCombineKey"
            );
            string extraCombineType = metadata.Uq(
              left, "extraCombineType"
            );
            AppendCondition(builder, 
              extraCombineKeyName, operatorperator, strValue2, 
              extraCombineType, 
              joinOperatorOptions,convertValues,nested);
            }
        } else {
          AppendCondition(builder, sourceColumnName,
          operatorperator, str3, dataSourceDataType, joinOperatorOptions,convertValues,nested);
        }
      } else if (expression is EvdeFen.Sql.SqlCriteria) {
        // This is the plain comparison path. It mirrors the NOT path above, except that operators
        // map to their direct names and CONTAINS is also supported.
        EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) expression;
        String operatorperator = "";
        string ua = criteria.GetOperatorAsString().ToUpper();
        if (ua.Equals("=")) {
          operatorperator="Equal";
        }
        else if (ua.Equals(">=")) {
          operatorperator="GreaterEqual";
        }
        else if (ua.Equals("<>") || ua.Equals("!=")) {
          operatorperator="NotEqual";
        }
        else if (ua.Equals("<=")) {
          operatorperator="LessEqual";
        }
        else if (ua.Equals("<")) {
          operatorperator="LessThan";
        }
        else if (ua.Equals(">")) {
          operatorperator="GreaterThan";
        }
        else if (ua.Equals("IS")) {
          operatorperator="Null";
        }
        else if (ua.Equals("IS NOT")) {
          operatorperator="NotNull";
        }
        else if (ua.Equals("CONTAINS")) {
          operatorperator="Contains";
        }
        else if (ua.Equals("LIKE")) {
          operatorperator="Like";
        }
        else if (ua.Equals("NOT LIKE")) {
          operatorperator="NotLike";
        }
        string left = "";
        if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
          left = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
        }
        if (RO.wX(left) 
            && criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
          left = ((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName();
        }
        Ix metadata = metadataMap.J(table.GetValidName().ToLower());
        if (!metadata.y(left)) {
          return "";
        }
        string str3 = "";
        if (criteria.GetRight() is  EvdeFen.Sql.SqlValueExpression){
          EvdeFen.Sql.SqlValueExpression valueExpression 
          = (EvdeFen.Sql.SqlValueExpression)criteria.GetRight();
          str3=valueExpression.Evaluate().GetValueAsString(null);
        }
        string joinOperatorOptions = metadata.Uq(left, "Values");
        string extraCombineKey = metadata.Uq(left, "ExtraCombineKey");
        string sourceColumnName = metadata.Uq(left, "sourcecolumnname");
        string dataSourceDataType = metadata.Uq(left, "datasourcedatatype");
        // The same two-part split as in the NOT branch. A criterion whose value does not split
        // into exactly two parts is silently dropped.
        if (!RO.wX(extraCombineKey)) {
          string[] strArray = RO.sN(str3, HOU.C);
          if (strArray.Length == 2) {
            string strValue = strArray[0];
            string dataType = metadata.Uq(left, "datasourcedatatype");
            AppendCondition(builder, sourceColumnName,
            operatorperator, strValue, dataType, joinOperatorOptions,convertValues,nested);
            string strValue2 = strArray[1];
            string extraCombineKeyName = metadata.Uq(
              left, "extraCombineKey"
            );
            string extraCombineType = metadata.Uq(
              left, "extraCombineType"
            );
            AppendCondition(builder, 
              extraCombineKeyName, operatorperator, strValue2, 
              extraCombineType, 
              joinOperatorOptions,convertValues,nested);
            }
        } else {
          AppendCondition(builder, sourceColumnName,
          operatorperator, str3, dataSourceDataType, joinOperatorOptions,convertValues,nested);
        }
      }
      return builder.ToString();
    }


    /// <summary>
    /// Writes one ConditionExpression for a single attribute, operator and typed value. With
    /// convertValue set, a statuscode data type throws, and the value goes through HOU.Y before
    /// typing. With asFilterExpression set, the condition is wrapped in a FilterExpression, as
    /// operands inside an AND/OR group require.
    /// </summary>
    private static void AppendCondition(CDB builder, string attributeName, string operatorName, string value, string dataType, string 
    valueOptions, bool convertValue, bool asFilterExpression) {
      if (convertValue) {
        if (RO.sQ(dataType,"statuscode")) {
          throw HRQ.A("CoreException", "Specifying the StatusCode field in "
          + "the WHERE clause is not supported.");
        }
        value = HOU.Y(attributeName, dataType, value, valueOptions, null);
      }
      // parts holds the attribute name, the XML type name, its namespace and the value. These fill
      // slots {0}, {2}, {3} and {4}, and slot {1} takes the operator.
      string[] parts = ResolveValueType(attributeName, dataType, value);
      string
      o2="            <a:Conditions>\n              <a:ConditionExpression>\n"
         +"                <a:AttributeName>{0}</a:AttributeName>\n"
         +"                <a:Operator>{1}</a:Operator>\n"
         +"                <a:Values xmlns:b=\"http://schemas.microsoft.com/"
         +"2003/10/Serialization/Arrays\">\n"
         +"                  <b:anyType i:type=\"c:{2}\" xmlns:c=\"{3}\">{4}"
         +"</b:anyType>\n"+"                </a:Values>\n"
         +"              </a:ConditionExpression>\n            </a:Conditions>"
         +"\n";
      if (asFilterExpression) {
        o2="            <b:FilterExpression>\n"
           +"              <a:Conditions>\n                <a:ConditionExpression>"
           +"\n                  <a:AttributeName>{0}</a:AttributeName>\n"
           +"                  <a:Operator>{1}</a:Operator>\n"
           +"                  <a:Values xmlns:b=\"http://schemas.microsoft."
           +"com/2003/10/Serialization/Arrays\">\n"
           +"                    <b:anyType i:type=\"c:{2}\" xmlns:c=\"{3}\">"
           +"{4}</b:anyType>\n"
           +"                  </a:Values>\n"
           +"                </a:ConditionExpression>\n"
           +"              </a:Conditions>\n"
           +"            </b:FilterExpression>\n";
      }
      String str = RO.so(
        o2, parts[0], operatorName, parts[1], parts[2], parts[3]
      );
      builder.mI(str);
    }

    /// <summary>
    /// Only And and Or write a FilterOperator element. Any other operator writes nothing.
    /// </summary>
    private static void AppendFilterOperator(CDB builder, EvdeFen.Sql.SqlLogicalOperator logicalOperator) {
      if (logicalOperator.Equals(EvdeFen.Sql.SqlLogicalOperator.And)) {
        builder.mI("          <b:FilterOperator>And</b:FilterOperator>\n");
      }
      else if (logicalOperator.Equals(EvdeFen.Sql.SqlLogicalOperator.Or)) {
        builder.mI("          <b:FilterOperator>Or</b:FilterOperator>\n");
      }
    }

    /// <summary>
    /// Each AND/OR node writes its operator and then a Filters block holding both operands, always
    /// with nested set to true. For example, (a OR b) AND c gives an And block whose first filter
    /// is itself an Or block around a and b.
    /// </summary>
    private static void AppendConditionGroup(CDB builder, EvdeFen.Sql.SqlCondition condition, EvdeFen.Sql.SqlTable
    table, CCa<string, Ix> metadataMap, bool convertValues) {
      AppendFilterOperator(builder, condition.GetLogicOp());
      builder.mI("          <b:Filters>\n");
      AppendCriteria(builder, condition.GetLeft(), metadataMap, table, convertValues, true);
      AppendCriteria(builder, condition.GetRight(), metadataMap, table, convertValues, true);
      builder.mI("          </b:Filters>\n");
    }

    /// <summary>
    /// Maps a data type name, in any letter case, to an XML type name and namespace, and returns
    /// them with the attribute name and value. For example, "Money" becomes decimal, "Picklist"
    /// becomes int, and lookup, owner and customer all become guid in the serialization namespace.
    /// </summary>
    private static string[] ResolveValueType(string attributeName, string dataType, string value) {
      string typeName = dataType.ToLower();
      string typeNamespace = "";
      string typedValue = value;
      string name = attributeName;

      if (typeName.Equals("bigint")) {
        typeName="long";
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("boolean")) {
        // Boolean values are lowercased, so True is written as true, matching XML Schema boolean
        // literals.
        typedValue = typedValue.ToLower();
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("calendarrules")) {
        typeNamespace="";
      }
      else if (typeName.Equals("datetime")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
        typeName="dateTime";
      }
      else if (typeName.Equals("decimal")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("double")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("entityname")) {
        typeNamespace="";
      }
      else if (typeName.Equals("integer")) {
        typeName="int";
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("lookup")) {
        typeName="guid";
        typeNamespace="http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("owner")) {
        typeName="guid";
        typeNamespace="http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("customer")) {
        typeName="guid";
        typeNamespace="http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("managedproperty")) {
        typeNamespace="";
      }
      else if (typeName.Equals("memo")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
        typeName="string";
      }
      else if (typeName.Equals("money")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
        typeName="decimal";
      }
      else if (typeName.Equals("partylist")) {
        typeNamespace="";
      }
      else if (typeName.Equals("picklist")) {
        typeName="int";
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("state")) {
        typeName="int";
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("status")) {
        typeName="int";
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("string")) {
        typeNamespace="http://www.w3.org/2001/XMLSchema";
      }
      else if (typeName.Equals("guid")) {
        typeName="guid";
        typeNamespace="http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("uniqueidentifier")) {
        typeName="guid";
        typeNamespace="http://schemas.microsoft.com/2003/10/Serialization/";
      }
      else if (typeName.Equals("virtual")) {
        typeNamespace="";
      }
      // The types whose namespace is left as "" above, such as partylist, reach this RO.wX check
      // together with unknown type names, and the check decides whether the not-supported
      // exception is thrown.
      if (RO.wX(typeNamespace)) {
        throw HRQ.A("QueryItemImplException", 
        "The data type {0} is not currently supported.", dataType);
      }
      string[] result = new string[4];
      result[0] = name;
      result[1] = typeName;
      result[2] = typeNamespace;
      result[3] = typedValue;
      return result;
    }
  }
}
